/*
 * Plays a list of sounds one after another, moving to the next each time the current non-looped
 * sound reports completion. A looped sound registers no completion handler, so the sequence waits
 * there until the story continues. Continuing the story ends the command, stopping the current
 * sound unless that sound or a later one is persistent.
 */
using System;
using GarraVel;
using System.Collections.Generic;

using Object=UnityEngine.Object;

namespace Stories
{
	public class PlaySoundCommand : StoriesUICommand
	{
		
		protected List<ArticySound> sounds;
		protected IEventDispatcher eventDispatcher;
		protected int currentSoundIndex;
		protected ArticySound currentSound;
		
		public PlaySoundCommand(List<ArticySound> sounds, IEventDispatcher eventDispatcher)
		{
			this.sounds = sounds;
			this.eventDispatcher = eventDispatcher;
		}
		
		public override void CleanListeners()
		{
			eventDispatcher.Unregister(GameplaySoundEvent.SOUND_PLAY_COMPLETED, OnSoundCompleted);
			eventDispatcher.Unregister(StoryFlowEvent.CONTINUE_STORY, OnContinueStoryFlow);
		}

		public override void Execute ()
		{
			PlayNextSound();
			eventDispatcher.Register(StoryFlowEvent.CONTINUE_STORY, OnContinueStoryFlow);
		}
		
		/// <summary>
		/// Completes once the index passes the end; for a list of two sounds, index 2 finishes it.
		/// </summary>
		protected void PlayNextSound()
		{
			if(currentSoundIndex >= sounds.Count )
			{
				Complete();
				return;
			}
			
			currentSound = sounds[currentSoundIndex];
			if(!currentSound.isLooped)
			{
				eventDispatcher.Register(GameplaySoundEvent.SOUND_PLAY_COMPLETED, OnSoundCompleted);	
			}
			eventDispatcher.Dispatch(new GameplaySoundEvent(GameplaySoundEvent.PLAY_GAMEPLAY_SOUND, currentSound.name, currentSound.isLooped));
		}
		
		private void OnSoundCompleted(Event e)
		{
			GameplaySoundEvent gameplaySoundEvent = e as GameplaySoundEvent;
			// Completion events for other clips are ignored; the handler is removed before the
			// next sound so it is registered at most once at a time.
			if(gameplaySoundEvent.clipName == currentSound.name)
			{
				eventDispatcher.Unregister(GameplaySoundEvent.SOUND_PLAY_COMPLETED, OnSoundCompleted);
				currentSound = null;
				++currentSoundIndex;
				PlayNextSound();
			}
		}
		
		private void OnContinueStoryFlow(Event obj)
		{
            // If any sound from the current index on is persistent, it returns without stopping
            // the sound or completing.
            if (currentSound != null && !currentSound.isPersistent)
            {
                for (int i = currentSoundIndex; i < sounds.Count; ++i)
                {
                    if (sounds[i].isPersistent)
                    {
                        return;
                    }
                }
                eventDispatcher.Unregister(GameplaySoundEvent.SOUND_PLAY_COMPLETED, OnSoundCompleted);
                eventDispatcher.Dispatch(new GameplaySoundEvent(GameplaySoundEvent.STOP_GAMEPLAY_SOUND, currentSound.name));
            }
            Complete();
		}
		
		public override bool IsValid ()
		{
			return sounds != null && sounds.Count > 0;
		}
		
		public override bool IsTrackedAsScreen ()
		{
			return false;
		}
	}
}
