/*
 * Shows again the characters that were temporarily hidden and completes when the show-all
 * notification arrives, undoing the hide-all command.
 */
using System;
using GarraVel;

using Object=UnityEngine.Object;

namespace Stories
{
	public class ShowAllCharactersCommand : StoriesUICommand
	{
		protected IEventDispatcher eventDispatcher;

		public ShowAllCharactersCommand(IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
		}

		override public void Execute()
		{
			eventDispatcher.Register(CharacterEvent.CHARACTER_SHOW_ALL_COMPLETE, OnShowAllComplete);
			eventDispatcher.Dispatch(CharacterEvent.SHOW_TEMP_HIDEN_CHARACTERS);
		}

		/// <summary>
		/// Ignores the event contents; any show-all completion finishes the command.
		/// </summary>
		private void OnShowAllComplete(Event e)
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
			eventDispatcher.Unregister(CharacterEvent.CHARACTER_SHOW_ALL_COMPLETE, OnShowAllComplete);
		}
	}
}
