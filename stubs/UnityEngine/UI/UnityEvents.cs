// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent(<T0>),
// whose Invoke calls the listeners added in code, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Listeners added in code are runtime state, not serialized: a copied object starts without them.
		[NonSerialized] List<Delegate> listeners;

		protected void AddCall(Delegate call)
		{
			if (call == null) return;
			if (listeners == null) listeners = new List<Delegate>();
			listeners.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			// Removes every registration of that target and method, as Unity does.
			if (listeners != null) listeners.RemoveAll(d => d.Equals(call));
		}

		/// <summary>Snapshot, so a listener may add or remove listeners while the event runs.</summary>
		protected Delegate[] Calls()
		{
			return listeners == null ? new Delegate[0] : listeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			if (listeners != null) listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (var d in Calls()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
