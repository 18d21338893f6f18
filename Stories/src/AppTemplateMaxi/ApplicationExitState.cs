/*
 * Quits the application as soon as this state is entered, provided it is still active after the
 * base enter logic.
 */
using GarraVel;
using UnityEngine;

namespace AppTemplateMaxi
{
	public class ApplicationExitState : State
	{
		public ApplicationExitState(StateMachine machine) : base(machine, "applicationExit")
		{
		}

#region METHODS

		protected override void OnEnter ()
		{
			base.OnEnter ();

			if(!IsActive) return;

			Application.Quit();
		}

#endregion METHODS
	}
}
