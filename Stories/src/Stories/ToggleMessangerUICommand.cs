/*
 * Shows or hides the messenger view by dispatching SHOW_MESSANGER or HIDE_MESSANGER, then waits
 * for the matching completion event before completing.
 */
using UnityEngine;
using GarraVel;

namespace Stories
{
	public class ToggleMessangerUICommand : StoriesUICommand
	{			
		protected IEventDispatcher eventDispatcher;
		protected ArticyCharacter speaker;
		protected bool modeOn;

		public ToggleMessangerUICommand(bool modeOn, ArticyCharacter speaker, IEventDispatcher eventDispatcher) : base()
		{
			this.speaker = speaker;
			this.eventDispatcher = eventDispatcher;
			this.modeOn = modeOn;
		}
		
		public override void Execute()
		{
			if(modeOn)
			{
				// Registering first means a completion event sent while Dispatch is still running
				// reaches OnContinueStoryFlow.
				eventDispatcher.Register("SHOW_MESSANGER_COMPLETE", OnContinueStoryFlow);
				eventDispatcher.Dispatch<MessangerModeEvent>(new MessangerModeEvent("SHOW_MESSANGER", speaker, false, false));
 			}
			else
			{
				eventDispatcher.Register("HIDE_MESSANGER_COMPLETE", OnContinueStoryFlow);
				eventDispatcher.Dispatch<MessangerModeEvent>(new MessangerModeEvent("HIDE_MESSANGER", speaker, false, false));
			}
		}

		void OnContinueStoryFlow (GarraVel.Event obj)
		{
			Complete();
		}

		public override bool IsValid ()
		{
			// Hiding needs no speaker; showing is valid only when a speaker is given.
			return (speaker != null || !modeOn);
		}		
		
		public override void CleanListeners ()
		{
			// Both completion names are removed, whichever one Execute registered.
			eventDispatcher.Unregister("SHOW_MESSANGER_COMPLETE", OnContinueStoryFlow);
			eventDispatcher.Unregister("HIDE_MESSANGER_COMPLETE", OnContinueStoryFlow);
		}
		
		public override bool IsTrackedAsScreen()
		{
			return false;
		}
	}
}
