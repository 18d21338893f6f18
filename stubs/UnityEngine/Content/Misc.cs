// Stand-in for the Unity engine (UnityEngine.AI.NavMeshAgent, UnityEngine.Assertions): the agent
// does not move; the Assertions namespace is only imported by the project.
namespace UnityEngine.AI
{
	/// <summary>Only switched on and off by the project.</summary>
	public class NavMeshAgent : Behaviour
	{
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>Only its namespace is imported by the project.</summary>
	public static class Assert
	{
	}
}
