/*
 * Entry state that does no work of its own: whenever it becomes active it immediately performs
 * onInitComplete to move on.
 */
using UnityEngine;

using GarraVel;

namespace AppTemplateMaxi
{
	public class InitState : State
	{
		public Transition onInitComplete;

		private GameComponents _gameComponents;

		public InitState			(StateMachine machine, string stateName, GameComponents gameComponents) : base(machine, stateName)
		{
			_gameComponents = gameComponents;
		}

		protected override void OnEnter ()
		{
			base.OnEnter ();

			if(!IsActive) return;
			onInitComplete.Perform();			
		}
	}
}
