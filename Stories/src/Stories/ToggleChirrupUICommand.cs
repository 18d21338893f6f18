/*
 * Shows or hides the chirrup view by dispatching SHOW_CHIRRUP or HIDE_CHIRRUP, then completes when
 * the matching completion event arrives.
 */
using UnityEngine;
using GarraVel;

namespace Stories
{
	public class ToggleChirrupUICommand : StoriesUICommand
	{			
		protected IEventDispatcher eventDispatcher;
		protected ArticyCharacter speaker;
		protected bool modeOn;

		public ToggleChirrupUICommand(bool modeOn, ArticyCharacter speaker, IEventDispatcher eventDispatcher) : base()
		{
			this.speaker = speaker;
			this.eventDispatcher = eventDispatcher;
			this.modeOn = modeOn;
		}
		
		public override void Execute()
		{
			if(modeOn)
			{
				// The handler is registered before the request is dispatched, so a reply raised
				// during Dispatch is already heard.
				eventDispatcher.Register("SHOW_CHIRRUP_COMPLETE", OnContinueStoryFlow);
				eventDispatcher.Dispatch<ChirrupModeEvent>(new ChirrupModeEvent("SHOW_CHIRRUP", speaker, false, false));
 			}
			else
			{
				eventDispatcher.Register("HIDE_CHIRRUP_COMPLETE", OnContinueStoryFlow);
				eventDispatcher.Dispatch<ChirrupModeEvent>(new ChirrupModeEvent("HIDE_CHIRRUP", speaker, false, false));
			}
		}

		void OnContinueStoryFlow (GarraVel.Event obj)
		{
			Complete();
		}

		public override bool IsValid ()
		{
			// A speaker is needed only when turning the mode on; hiding is valid with a null
			// speaker.
			return (speaker != null || !modeOn);
		}		
		
		public override void CleanListeners ()
		{
			// Both names are unregistered because the command does not record which one Execute
			// registered.
			eventDispatcher.Unregister("SHOW_CHIRRUP_COMPLETE", OnContinueStoryFlow);
			eventDispatcher.Unregister("HIDE_CHIRRUP_COMPLETE", OnContinueStoryFlow);
		}
		
		public override bool IsTrackedAsScreen()
		{
			return false;
		}
	}
}
