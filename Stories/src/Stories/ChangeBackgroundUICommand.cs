/*
 * Changes the story background as one command and completes when the matching change finishes.
 * Execute first hides the current box, then registers for the middle and end notifications before
 * dispatching the change request, so a reply raised during the dispatch call itself is not missed.
 * Music, if set, is switched when the transition reaches its middle, and CleanListeners removes
 * both handlers afterwards.
 */
using System;
using GarraVel;
using Object=UnityEngine.Object;

namespace Stories
{
	public class ChangeBackgroundUICommand : StoriesUICommand
	{
        protected string bgId;
        protected float bgPart;
		protected bool mainBg;
		protected BackgroundEffect bgEffect;
		protected float bgEffectValue;
		protected BackgroundTransitionType transitionType;
		protected IEventDispatcher eventDispatcher;
		protected float animationTime;
		protected bool isPanAnimation;
		protected float panPart;
		protected string music;

		public ChangeBackgroundUICommand(string bgId, float bgPart, bool mainBg, BackgroundTransitionType transitionType, BackgroundEffect bgEffect, float bgEffectValue, bool isPanAnimation, float panPart, float animationTime, string music, IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
            this.bgId = bgId;
            this.bgPart = bgPart;
			this.mainBg = mainBg;
			this.bgEffect = bgEffect;
			this.bgEffectValue = bgEffectValue;
			this.transitionType = transitionType;
			this.animationTime = animationTime;
			this.isPanAnimation = isPanAnimation;
			this.panPart = panPart;
			this.music = music;
		}

		override public void Execute()
		{
            eventDispatcher.Dispatch(new UIBoxEvent(UIBoxEvent.HIDE_CURRENT_BOX, false, false));
			eventDispatcher.Register(BackgroundEvent.BACKGROUND_CHANGE_ENDED, OnBackgroundChangeEnded);
			eventDispatcher.Register(BackgroundEvent.BACKGROUND_CHANGE_IN_MIDDLE, OnBackgroundInMiddle);
            eventDispatcher.Dispatch(new BackgroundEvent(BackgroundEvent.CHANGE_BACKGROUND, bgId, bgPart, mainBg, transitionType, bgEffect, bgEffectValue, isPanAnimation, panPart, animationTime));
		}

        /// <summary>
        /// Other background changes also raise the end event, so completion needs the same bgId and
        /// the expected part: bgPart for a plain change, panPart for a pan. E.g. with
        /// isPanAnimation set and panPart 0.5, only an end event reporting 0.5 completes the
        /// command.
        /// </summary>
        private void OnBackgroundChangeEnded(Event e)
		{
			BackgroundEvent be = e as BackgroundEvent;
            if(be.bgId == bgId)
			{
				if((!isPanAnimation && bgPart == be.bgPart) || (isPanAnimation && be.bgPart == panPart))
				{
					Complete();
				}
			}

		}

		/// <summary>
		/// The event contents are not used; a null or empty music sends nothing.
		/// </summary>
		private void OnBackgroundInMiddle(Event e)
		{
			BackgroundEvent be = e as BackgroundEvent;
			if(!string.IsNullOrEmpty(music))
			{
				eventDispatcher.Dispatch(new GameplaySoundEvent(GameplaySoundEvent.UPDATE_GAMEPLAY_MUSIC, music));
			}
		}

		public override bool IsValid()
		{
            // A negative part is rejected; zero marks the start of the background.
            return !string.IsNullOrEmpty(bgId) && bgPart >= 0f;
        }

		public override void CleanListeners()
		{
			eventDispatcher.Unregister(BackgroundEvent.BACKGROUND_CHANGE_ENDED, OnBackgroundChangeEnded);
            eventDispatcher.Unregister(BackgroundEvent.BACKGROUND_CHANGE_IN_MIDDLE, OnBackgroundInMiddle);
        }

		public override bool IsTrackedAsScreen ()
		{
			return false;
		}
    }
}
