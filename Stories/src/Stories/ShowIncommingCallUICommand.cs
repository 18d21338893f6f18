/*
 * Shows the incoming-call box for a speaker and completes on the next continue-story event; it
 * counts as a tracked screen.
 */
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
    public class ShowIncommingCallUICommand : StoriesUICommand
    {
        protected IEventDispatcher eventDispatcher;
        protected ArticyCharacter speaker;

        public ShowIncommingCallUICommand(ArticyCharacter speaker, IEventDispatcher eventDispatcher)
        {
            this.speaker = speaker;
            this.eventDispatcher = eventDispatcher;
        }

        override public void Execute()
        {
            eventDispatcher.Register(StoryFlowEvent.CONTINUE_STORY, OnContinueStoryFlow);
            eventDispatcher.Dispatch(new UIBoxEvent(UIBoxEvent.SHOW_INCOMMING_CALL, speaker, false));
        }

        /// <summary>
        /// Any continue event completes the command; none of the event's data is checked.
        /// </summary>
        private void OnContinueStoryFlow(Event obj)
        {
            Complete();
        }

        /// <summary>
        /// A null speaker makes the command invalid.
        /// </summary>
        public override bool IsValid()
        {
            return speaker != null;
        }

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(StoryFlowEvent.CONTINUE_STORY, OnContinueStoryFlow);
		}

		/// <summary>
		/// Returns true, unlike the staging commands, so this call box counts as a screen.
		/// </summary>
		public override bool IsTrackedAsScreen ()
		{
			return true;
		}
	}
}
