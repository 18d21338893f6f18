/*
 * Temporarily hides every character and completes once the all-exited notification comes back; it
 * waits on the same completion event as the exit-all command, so any such event finishes it.
 */
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
	public class HideAllCharactersCommand : StoriesUICommand
	{
		protected IEventDispatcher eventDispatcher;

		public HideAllCharactersCommand(IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
		}

		override public void Execute()
		{
			eventDispatcher.Register(CharacterEvent.CHARACTER_EXIT_ALL_COMPLETE, OnExitAllCharacters);
			eventDispatcher.Dispatch(CharacterEvent.TEMP_HIDE_ALL_CHARACTERS);
		}

		/// <summary>
		/// Takes no data from the event; any all-exited notification completes the command.
		/// </summary>
		private void OnExitAllCharacters(Event e)
		{
			Complete();
		}

		public override bool IsTrackedAsScreen ()
		{
			return false;
		}

		public override bool IsValid()
		{
			return true;
		}

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_EXIT_ALL_COMPLETE, OnExitAllCharacters);
		}
	}
}
