// Stand-in for the Unity engine (Animator, Animation, AnimatorStateInfo, StateMachineBehaviour):
// no animation is evaluated. The Animator keeps the state asked for and its parameters; the legacy
// Animation has no clips here, so Play starts nothing, as the engine does without a clip.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly string m_Name;
		private readonly float m_NormalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime) { m_Name = name; m_NormalizedTime = normalizedTime; }

		public float normalizedTime { get { return m_NormalizedTime; } }

		public bool IsName(string name) { return m_Name != null && m_Name == name; }
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

		private string m_State;

		/// Enters the state at its start; time does not advance, as no clip is evaluated.
		public void Play(string stateName) { m_State = stateName; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State, 0f); }

		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		/// A trigger stays set until a transition would consume it; none runs here.
		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void ResetTrigger(string name) { m_Parameters[name] = false; }

		private T Get<T>(string name)
		{
			object v;
			return m_Parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T);
		}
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
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
