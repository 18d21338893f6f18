/*
 * Hides the current box, then completes after waitTime through Delayed.Call; it listens for no
 * events, so cleanup has nothing to remove.
 */
using UnityEngine;
using GarraVel;

namespace Stories
{
	public class WaitUICommand : StoriesUICommand
	{
		protected float waitTime;
		protected IEventDispatcher eventDispatcher;

		public WaitUICommand (float waitTime, IEventDispatcher eventDispatcher) : base ()
		{
			this.waitTime = waitTime;
			this.eventDispatcher = eventDispatcher;
		}

		public override void CleanListeners ()
		{
		}
		
		public override void Execute()
		{
			eventDispatcher.Dispatch("HIDE_CURRENT_BOX");
			Delayed.Call(waitTime, Complete);
		}
		
		public override bool IsTrackedAsScreen ()
		{
			return false;
		}

		public override bool IsValid ()
		{
			return true;
		}
	}
}
