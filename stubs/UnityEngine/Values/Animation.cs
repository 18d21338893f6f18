// Stand-in for the Unity engine (Animator, Animation, AnimatorStateInfo, StateMachineBehaviour):
// no animation is evaluated. The Animator keeps the state asked for and its parameters; the legacy
// Animation has no clips here, so Play starts nothing, as the engine does without a clip.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly float m_NormalizedTime;

		public float normalizedTime { get { return m_NormalizedTime; } }
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

		private string m_State;

		/// Enters the state at its start; time does not advance, as no clip is evaluated.
		public void Play(string stateName) { m_State = stateName; }

		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		/// A trigger stays set until a transition would consume it; none runs here.
		public void SetTrigger(string name) { m_Parameters[name] = true; }
	}

	public sealed class Animation : Behaviour
	{
		/// There is no clip to play, so nothing starts (false), as in Unity without a clip.
		public bool Play() { return false; }

		public bool isPlaying { get { return false; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
