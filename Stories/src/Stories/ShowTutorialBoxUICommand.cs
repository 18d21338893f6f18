/*
 * Shows a tutorial box and completes when the story is next told to continue.
 */
using GarraVel;
using DG.Tweening;

namespace Stories
{
	public class ShowTutorialBoxUICommand : StoriesUICommand
	{
        protected string boxLocaKey;
        protected string headerLocaText;
        protected bool showDiamond;

        protected IEventDispatcher eventDispatcher;

		public ShowTutorialBoxUICommand(string boxLocaKey, string headerLocaText, bool showDiamond, IEventDispatcher eventDispatcher)
        {
            this.boxLocaKey = boxLocaKey;
            this.eventDispatcher = eventDispatcher;
            this.headerLocaText = headerLocaText;
            this.showDiamond = showDiamond;
        }

        public override void Execute()
        {
            eventDispatcher.Register("CONTINUE_STORY", OnContinueStoryFlow);
			// The showDiamond flag is passed as the event's showHeader, so it controls whether the
			// header is shown.
			eventDispatcher.Dispatch(new UIBoxEvent("SHOW_UI_BOX", BoxType.TUTORIAL, headerLocaText, boxLocaKey, false, false) { showHeader = showDiamond});
        }

        /// <summary>
        /// Any CONTINUE_STORY event ends the command, whatever option it carries, since a tutorial
        /// box has no choices.
        /// </summary>
        void OnContinueStoryFlow(Event e)
		{
			StoryFlowEvent resultEvent = e as StoryFlowEvent;
            
            Complete();
        }

        public override bool IsValid()
        {
            return true;
        }

        public override void CleanListeners()
        {
            eventDispatcher.Unregister("CONTINUE_STORY", OnContinueStoryFlow);
        }

        /// <summary>
        /// Unlike the story text box, the tutorial box is not reported as a screen.
        /// </summary>
        public override bool IsTrackedAsScreen() {
			return false;
		}
    }
}
