/*
 * Shows an emoji for a speaker and completes when the story continues or, if autoContinue is
 * positive, that many seconds after the box is shown. The timer starts only on the box-shown
 * event, and continuing the story aborts it with its token so it does not complete the command a
 * second time.
 */
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
    public class ShowEmojiUICommand : StoriesUICommand
    {
        protected string emojiId;
        protected ArticyCharacter speaker;
        protected IEventDispatcher eventDispatcher;
        protected float autoContinue;
        protected ActionInterval boxAliveTime;
        protected UInt64 boxAliveTimeToken;

        public ShowEmojiUICommand(string emojiId, ArticyCharacter speaker, float autoContinue, IEventDispatcher eventDispatcher)
        {
            this.emojiId = emojiId;
            this.speaker = speaker;
            this.eventDispatcher = eventDispatcher;
            this.autoContinue = autoContinue;
        }

        override public void Execute()
        {
            // With autoContinue at 0 or below, only a continue event ends the command.
            if (autoContinue > 0f)
            {
                eventDispatcher.Register(UIBoxEvent.UI_BOX_SHOWN, OnUIBoxShown);
            }

            eventDispatcher.Register(StoryFlowEvent.CONTINUE_STORY, OnContinueStoryFlow);
            eventDispatcher.Dispatch(new UIBoxEvent(UIBoxEvent.SHOW_EMOJI, speaker, emojiId));
        }

        private void OnContinueStoryFlow(Event e)
        {
            StoryFlowEvent flowEvent = e as StoryFlowEvent;
            // The timer is null when auto-continue is off or the box-shown event has not arrived
            // yet.
            if (boxAliveTime != null)
            {
                boxAliveTime.Abort(boxAliveTimeToken);
            }
            Complete();
        }

        private void OnUIBoxShown(Event obj)
        {
            boxAliveTime = Delayed.Call(autoContinue, OnAutoMove);
            boxAliveTimeToken = boxAliveTime.token;
            boxAliveTime.Start();
        }

        /// <summary>
        /// Runs only if the timer was not aborted; the continue listener stays until
        /// CleanListeners.
        /// </summary>
        private void OnAutoMove()
        {
            Complete();
        }

        public override bool IsValid()
        {
            return true;
        }

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(StoryFlowEvent.CONTINUE_STORY, OnContinueStoryFlow);
			eventDispatcher.Unregister(UIBoxEvent.UI_BOX_SHOWN, OnUIBoxShown);
		}

		public override bool IsTrackedAsScreen ()
		{
			return true;
		}
	}
}
