/*
 * Switches multi dialog mode on or off by dispatching one MultiDialogModeEvent, then completes in
 * the same call because no reply is awaited.
 */
using UnityEngine;
using GarraVel;

namespace Stories
{
	public class UpdateMultiDialogMode : StoriesUICommand
	{
		protected bool isModeOn;
		protected GarraVel.IEventDispatcher eventDispatcher;
		
		public UpdateMultiDialogMode(bool isModeOn, GarraVel.IEventDispatcher eventDispatcher)
		{
			this.isModeOn = isModeOn;
			this.eventDispatcher = eventDispatcher;
		}
		
		public override void CleanListeners ()
		{	
		}
		
		public override void Execute ()
		{
			eventDispatcher.Dispatch<MultiDialogModeEvent>(new MultiDialogModeEvent((isModeOn?"ENABLE_MULTI_DIALOG":"DISABLE_MULTI_DIALOG"), false, false));
			Complete();
		}
		
		public override bool IsTrackedAsScreen()
		{
			return false;
		}
		
		public override bool IsValid()
		{			
			// No input makes this command invalid.
			return true;
		}
	}
}
