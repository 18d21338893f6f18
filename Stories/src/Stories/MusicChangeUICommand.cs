/*
 * Switches the gameplay music and completes at once without waiting on any reply, which is why
 * CleanListeners has nothing to remove.
 */
using UnityEngine;
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
	public class MusicChangeUICommand : StoriesUICommand 
	{
		protected string music;
		protected IEventDispatcher eventDispatcher;

		public MusicChangeUICommand(string music, IEventDispatcher eventDispatcher)
		{
			this.music = music;
			this.eventDispatcher = eventDispatcher;
		}

		public override void CleanListeners()
		{
		}

		public override void Execute()
		{
			// A null or empty name skips the request but still completes.
			if(!string.IsNullOrEmpty(music))
			{
				eventDispatcher.Dispatch(new GameplaySoundEvent(GameplaySoundEvent.UPDATE_GAMEPLAY_MUSIC, music));
			}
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
	}
}
