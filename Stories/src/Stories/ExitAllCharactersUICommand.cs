/*
 * Sends the exit-all-characters request and completes when the all-exited notification arrives;
 * the handler is registered before dispatching so an immediate reply is caught.
 */
using System;
using GarraVel;

using Object=UnityEngine.Object;

namespace Stories
{
	public class ExitAllCharactersUICommand : StoriesUICommand
	{
		protected IEventDispatcher eventDispatcher;

		public ExitAllCharactersUICommand(IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
		}

		override public void Execute()
		{
			eventDispatcher.Register(CharacterEvent.CHARACTER_EXIT_ALL_COMPLETE, onCharacterExitComplete);
			eventDispatcher.Dispatch(CharacterEvent.EXIT_ALL_CHARACTERS);
		}

		/// <summary>
		/// Completes on any all-exited event, whatever raised it.
		/// </summary>
		void onCharacterExitComplete(Event obj)
		{
			Complete();
		}

		public override bool IsValid()
		{
			return true;
		}

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_EXIT_ALL_COMPLETE, onCharacterExitComplete);
		}

		public override bool IsTrackedAsScreen ()
		{
			return false;
		}

	}
}
