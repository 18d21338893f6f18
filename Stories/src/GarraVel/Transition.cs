/*
 * Links a source state to a target state. Once built, the transition is driven by its source
 * state, so it is active only while that state is. Perform exits the source, runs the transition
 * hook and any named methods on the target, and then enters the target. If an event name is set,
 * Perform is registered under that name only while the transition is active.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GarraVel
{
	public class Transition : StatObject
	{
		private State from;
		private State to;
		private bool active;
		public StateMachine.Delegate onEnter;
		public StateMachine.Delegate onExit;
		public StateMachine.Delegate onUpdate;
		public StateMachine.Delegate onTransition;
		public string performEventName;

		public Transition(State _from, State _to, string _performEventName = null)
		{
			if (_from == null) {
				throw new ArgumentNullException("_from");
			}
			if (_to == null) {
				throw new ArgumentNullException("_to");
			}
			from = _from;
			to = _to;
			performEventName = _performEventName;
			// From here on the source state's Enter, Update and Exit drive this transition.
			from.Add(this);
		}

		public void Perform()
		{
			Perform(null);
		}

		public void Perform(string[] methodNames)
		{
			// Ignored when inactive. Exiting the source also deactivates this transition and
			// clears the machine's current state before the target enters.
			if (active) {
				from.Exit();
				OnTransition(methodNames);
				to.Enter();
			}
		}

		public void PerformWithParameters(Set<string, object[]>[] methodNamesAndParameters)
		{
			if (active) {
				from.Exit();
				OnTransitionWithParameters(methodNamesAndParameters);
				to.Enter();
			}
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("DEBUG")]
		private void PerformDebug()
		{
			Debug.LogError("Can't perform transition. Transition is not active.");
		}

		public void Update()
		{
			if (active) {
				OnUpdate();
			}
		}

		public void Enter()
		{
			if (!active) {
				active = true;
				if (!string.IsNullOrEmpty(performEventName)) {
					// Exit unregisters a delegate built the same way, from this instance's
					// Perform.
					EvtDelegate delegat = new EvtDelegate(Perform);
					EvtBaseStatic<EvtDelegate>.Register(performEventName, delegat);
				}
				OnEnter();
			}
		}

		public void Exit()
		{
			if (active) {
				active = false;
				OnExit();
				if (!string.IsNullOrEmpty(performEventName)) {
					EvtDelegate delegat = new EvtDelegate(Perform);
					EvtBaseStatic<EvtDelegate>.Unregister(performEventName, delegat);
				}
			}
		}

		protected virtual void OnEnter()
		{
			if (onEnter != null) {
				onEnter();
			}
		}

		protected virtual void OnExit()
		{
			if (onExit != null) {
				onExit();
			}
		}

		protected virtual void OnUpdate()
		{
			if (onUpdate != null) {
				onUpdate();
			}
		}

		protected virtual void OnTransition(string[] methodNames)
		{
			if (onTransition != null) {
				onTransition();
			}
			if (methodNames != null && methodNames.Length > 0) {
				Type type = to.GetType();
				for (int i = 0; i < methodNames.Length; i++) {
					string name = methodNames[i];
					if (!string.IsNullOrEmpty(name)) {
						// Looks up a public method on the target's runtime type and calls it with
						// no arguments. Names that don't match are skipped, and overloaded names
						// make GetMethod throw.
						MethodInfo method = type.GetMethod(name);
						if (method != null) {
							method.Invoke(to, null);
						}
					}
				}
			}
		}

		protected virtual void OnTransitionWithParameters(Set<string, object[]>[] methodNamesAndParameters)
		{
			if (onTransition != null) {
				onTransition();
			}
			if (methodNamesAndParameters != null && methodNamesAndParameters.Length > 0) {
				Type type = to.GetType();
				for (int i = 0; i < methodNamesAndParameters.Length; i++) {
					Set<string, object[]> set = methodNamesAndParameters[i];
					if (set != null && !string.IsNullOrEmpty(set.o1)) {
						MethodInfo method = type.GetMethod(set.o1);
						if (method != null) {
							// o2 is passed as the argument array, so its length and types must
							// match the method's parameters.
							method.Invoke(to, set.o2);
						}
					}
				}
			}
		}
	}
}
