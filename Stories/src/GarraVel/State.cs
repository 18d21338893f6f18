/*
 * Models one state of a machine that runs a single state at a time. Each state owns the outgoing
 * transitions built from it and keeps them active only while the state itself is active. Enter
 * first tells the parent machine that this state is now current, then activates its transitions,
 * then runs its hooks. Exit runs in the reverse order. Update runs the state's own hook first and
 * then each transition in turn.
 */
using System;
using System.Collections.Generic;

namespace GarraVel
{
	public class State : StatObject
	{
		private bool active;
		/// <summary>
		/// Filled by the Transition constructor, so transitions run in the order they were created.
		/// </summary>
		private List<Transition> transitions = new List<Transition>(1);
		public StateMachine parent;
		public StateMachine.Delegate onEnter;
		public StateMachine.Delegate onExit;
		public StateMachine.Delegate onUpdate;
		public string name = string.Empty;
		private bool firstEnter = true;

		/// <summary>
		/// An unnamed state can't be found by name in the machine, but it still counts in the
		/// machine's add order.
		/// </summary>
		public State(StateMachine machine)
		{
			machine.Add(this);
		}

		public State(StateMachine machine, string stateName)
		{
			name = stateName;
			machine.Add(this);
		}

		public void Add(Transition transition)
		{
			if (transition == null) {
				throw new MissingTransitionException("transition is null in State.Add name=" + name);
			}
			transitions.Add(transition);
		}

		public void Update()
		{
			if (active) {
				OnUpdate();
				foreach (Transition transition in transitions) {
					transition.Update();
					// A transition may have performed and exited this state; the remaining
					// transitions are then already inactive.
					if (!active) {
						break;
					}
				}
			}
		}

		public void CheckIntegrity()
		{
			if (!active) {
				OnCheckIntegrity();
			}
		}

		public void Enter()
		{
			if (!active) {
				// Runs before active is set, so the machine rejects this entry while another state
				// is current and the state stays inactive.
				parent.StateDidEnter(this);
				active = true;
				foreach (Transition transition in transitions) {
					// A transition's enter hook may perform the transition right away and exit
					// this state, so the state's own hooks must be skipped.
					if (!active) {
						break;
					}
					transition.Enter();
				}
				if (!active) {
					return;
				}
				// The flag is cleared only after a completed entry, so OnFirstEnter runs once,
				// just before OnEnter.
				if (firstEnter) {
					OnFirstEnter();
					firstEnter = false;
				}
				OnEnter();
			}
		}

		public void Exit()
		{
			if (active) {
				// Cleared first so that a nested call to Exit from a hook does nothing.
				active = false;
				OnExit();
				foreach (Transition transition in transitions) {
					transition.Exit();
				}
				parent.StateWillExit(this);
			}
		}

		protected bool IsActive
		{
			get
			{
				return active;
			}
		}

		protected virtual void OnCheckIntegrity()
		{
		}

		protected virtual void OnEnter()
		{
			if (onEnter != null) {
				onEnter();
			}
		}

		protected virtual void OnFirstEnter()
		{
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
	}
}
