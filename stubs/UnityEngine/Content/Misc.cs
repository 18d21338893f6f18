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
	/// <summary>Checks that throw AssertionException when they fail.</summary>
	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }

		public static void IsTrue(bool condition, string message)
		{
			if (!condition) throw new AssertionException("Assertion failure. Value was False", message);
		}
	}

	public class AssertionException : System.Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}
}
