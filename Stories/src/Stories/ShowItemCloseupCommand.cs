/*
 * Shows a close-up of an item, with its localization key and fallback name, and completes on the
 * next continue-story event.
 */
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
	public class ShowItemCloseupCommand : StoriesUICommand
	{
		protected IEventDispatcher eventDispatcher;
		protected string item;
		protected string fallbackName;
		protected string itemLocaKey;

		public ShowItemCloseupCommand(string item, string itemLocaKey, string fallbackName, IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
			this.item = item;
			this.fallbackName = fallbackName;
			this.itemLocaKey = itemLocaKey;
		}

		override public void Execute()
		{
			eventDispatcher.Register(StoryFlowEvent.CONTINUE_STORY, OnContinueStory);
			// Only item is checked by IsValid; itemLocaKey and fallbackName are passed as given,
			// even when null.
			eventDispatcher.Dispatch(new UIBoxEvent(UIBoxEvent.SHOW_ITEM, item, itemLocaKey, fallbackName));
		}

		private void OnContinueStory(Event obj)
		{
			Complete();
		}

		/// <summary>
		/// True, so the close-up counts as a screen.
		/// </summary>
		public override bool IsTrackedAsScreen ()
		{
			return true;
		}

		public override bool IsValid()
		{
			return !string.IsNullOrEmpty(item);
		}

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(StoryFlowEvent.CONTINUE_STORY, OnContinueStory);
		}
	}
}
