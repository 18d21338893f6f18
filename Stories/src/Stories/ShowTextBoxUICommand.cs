/*
 * Shows a story text box by dispatching UI events, then waits until a choice, a countdown or a
 * delay resolves it. Execute registers for CONTINUE_STORY and UI_BOX_SHOWN, then asks for the
 * speaker and the box. Once the box is shown, a timed box starts a countdown and an auto-continue
 * box starts a delay; other boxes only record their start time. A normal choice or an elapsed
 * delay ends in Complete, while a premium choice pauses the countdown and waits for VerifyChoice.
 * The handlers share boxAliveTime, chosenOption and choiceTime, and CleanListeners removes each
 * registration Execute makes.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using GarraVel.SFX;
using UnityEngine;
using DG.Tweening;
using Event = GarraVel.Event;

namespace Stories
{

    public class ShowTextBoxUICommand : StoriesUICommand
	{
		/// <summary>
		/// Length of the countdown in seconds; it also scales the displayed remaining seconds in
		/// OnTimeUpdate.
		/// </summary>
		public static float TIMED_CHOICE_TIME = 20;

		/// <summary>
		/// Filled through AddDialogOption before Execute, because the same list is passed in the
		/// SHOW_UI_BOX event; an empty list means a box with no choices, so no bookmark button is
		/// shown or hidden for it.
		/// </summary>
		protected List<BoxDialogOption> dialogOptions = new List<BoxDialogOption>();

		/// <summary>
		/// Invoked without a null check when a premium choice is picked, so it must be assigned
		/// whenever premium options can appear; the caller answers later through VerifyChoice.
		/// </summary>
		public Action<ShowTextBoxUICommand> onPremiumChoiceSelected;
		public Action<ShowTextBoxUICommand> onChoiceSelected;

        protected ArticyCharacter speaker;
        protected BoxType boxType;
        protected string boxLocaKey;
        protected string boxDefaultText;
		protected bool anonymousSpeaker;
		protected bool isTimed;
        protected bool isQuiz;
        protected Mood mood;
		protected bool angleMood;

		protected IEventDispatcher eventDispatcher;
		protected PremiumChoicesProvider premiumChoicesProvider;

		protected int bookmarkCount;
        
        /// <summary>
        /// Holds either the countdown or the auto-continue delay, and stays null for other boxes;
        /// the choice handlers use that null to decide how choiceTime is measured.
        /// </summary>
        protected ActionInterval boxAliveTime;
        protected ulong boxAliveTimeToken;
        protected float boxStartTime;

		protected CharacterPosition characterPosition;
        /// <summary>
        /// A value above zero makes the box continue by itself after that many seconds, unless it
        /// is timed, since isTimed is checked first.
        /// </summary>
        protected float autoContinue = 0;

        protected string chirrupAnonymousUserName;
        protected string chirrupImage;
        protected string chirrupPicture;
        protected string chirrupMsgLocKey;
        protected string chirrupMsgDefault;


        protected bool showBookmarks;
        protected bool showHeader;

        protected string boxAnimation;
        protected string boxExitAnimation;

        public ShowTextBoxUICommand
            (ArticyCharacter speaker,
                Mood mood,
                bool angleMood,
                bool anonymousSpeaker,
                BoxType boxType,
                string boxLocaKey,
                string boxDefaultText,
                string boxAnimation,
                string boxExitAnimation,
                bool isTimed,
                bool isQuiz,
                CharacterPosition characterPosition,
                float autoContinue,
                string chirrupAnonymousUserName,
                string chirrupPicture,
                string chirrupMsgLocKey,
                string chirrupMsgDefault,
                bool showBookmarks,
                int bookmarkCount,
                bool showHeader,
                IEventDispatcher eventDispatcher)
        {
            this.speaker = speaker;
			this.mood = mood;
			this.angleMood = angleMood;
            this.boxLocaKey = boxLocaKey;
            this.boxDefaultText = boxDefaultText;
            this.boxType = boxType;
            this.isTimed = isTimed;
            this.isQuiz = isQuiz;
			this.anonymousSpeaker = anonymousSpeaker;
            this.eventDispatcher = eventDispatcher;
			this.characterPosition = characterPosition;
            this.autoContinue = autoContinue;
            this.chirrupAnonymousUserName = chirrupAnonymousUserName;
            this.chirrupPicture = chirrupPicture;
            this.chirrupMsgLocKey = chirrupMsgLocKey;
            this.chirrupMsgDefault = chirrupMsgDefault;
            this.bookmarkCount = bookmarkCount;
            this.showBookmarks = showBookmarks;
            this.showHeader = showHeader;
            this.boxAnimation = boxAnimation;
            this.boxExitAnimation = boxExitAnimation;
        }
        public BoxDialogOption chosenOption { get; protected set; }

        public float choiceTime {get; protected set; }

        public bool IsForcedChoice => isForcedChoice;
        public RectTransform tokenAnchor { get; protected set; }


        public void AddDialogOption(string text, string locaKey, string id, string premiumChoiceName, int cost, bool isPremium, int contextualCurrency, string choiceAction, bool isDefaultTimedChoice)
		{
            dialogOptions.Add(new BoxDialogOption(text, locaKey, premiumChoiceName, cost, isPremium, contextualCurrency, id, choiceAction, isDefaultTimedChoice));
		}

        public void AddDialogOption(string itemName, string id, string premiumChoiceName, int cost, bool isPremium, string choiceAction, bool isDefaultTimedChoice)
        {
            dialogOptions.Add(new BoxDialogOption(itemName, id, premiumChoiceName, cost, isPremium, choiceAction, isDefaultTimedChoice));
        }

        protected bool isForcedChoice = false;
        protected PlayedSound tickingSound;

        /// <summary>
        /// OnBoxShown is always registered, and OnUIBoxShown is added to the same event only for
        /// timed or auto-continue boxes, so both handlers run when the box appears.
        /// </summary>
        public override void Execute()
        {
            eventDispatcher.Register("CONTINUE_STORY", OnContinueStoryFlow);
            eventDispatcher.Register("UI_BOX_SHOWN", OnBoxShown);

            if (isTimed || autoContinue > 0)
            {
                eventDispatcher.Register("UI_BOX_SHOWN", OnUIBoxShown);
            }
            else
            {
                // Only untimed, non-auto boxes start this clock, because the others measure
                // choiceTime from boxAliveTime.
                CountUptime();
            }

            eventDispatcher.Dispatch(new CharacterEvent("SET_CHARACTER_AS_SPEAKER", speaker, Mood.UNDEFINED, false, CharacterPosition.DEFAULT, false, string.Empty, false, false));
            eventDispatcher.Dispatch(new UIBoxEvent("SHOW_UI_BOX", speaker, mood, angleMood, anonymousSpeaker, boxType, boxLocaKey, boxDefaultText, boxAnimation, boxExitAnimation, dialogOptions, isTimed, isQuiz, characterPosition, chirrupAnonymousUserName, chirrupPicture, chirrupMsgLocKey, chirrupMsgDefault, showHeader, false, false));
        }

        /// <summary>
        /// The bookmark button is shown only when there are options; its flag is the inverse of
        /// showBookmarks.
        /// </summary>
        void OnBoxShown(Event obj)
        {
            if (dialogOptions.Count > 0) {
                eventDispatcher.Dispatch(new GameplayUIEvent("SHOW_BOOKMARK_BUTTON", !showBookmarks, bookmarkCount, bookmarkCount, false, false));
            }
        }

        private void CountUptime() {
            boxStartTime = Time.realtimeSinceStartup;
        }

        private void OnUIBoxShown(Event obj) {
            if (isTimed) {
                // OnTimeUpdate receives the progress value and treats exactly 1 as the end of the
                // countdown; the token is kept so that only this interval is aborted later.
                boxAliveTime = UpdateValue.Get(0, 1, TIMED_CHOICE_TIME, OnTimeUpdate, false);
                boxAliveTimeToken = boxAliveTime.token;
                boxAliveTime.Start();
                // The ticking sound is requested with true and kept so it can be stopped when time
                // runs out or a choice arrives.
                tickingSound = SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.TIMED_CHOICE_TICKING, true);
            }
            else {
                boxAliveTime = Delayed.Call(autoContinue, OnAutoMove);
                boxAliveTimeToken = boxAliveTime.token;
                boxAliveTime.Start();
            }
        }

        private void OnAutoMove() {
            Complete();
        }

        void OnTimeUpdate(float val)
        {
            // Converts progress into whole seconds left, rounding up: with the 20 second limit,
            // val 0.42 gives 20 × 0.58 = 11.6, shown as 12, and val 1 gives 0.
            eventDispatcher.Dispatch(new UIBoxEvent("UPDATE_BOX_TIME", val, Mathf.CeilToInt(TIMED_CHOICE_TIME * (1 - val))));
            if (val == 1)
            {
                if (tickingSound != null) { 
                    tickingSound.Stop();
                }

                // With options, expiry does not complete here; it announces the default choice and
                // leaves completion to the following CONTINUE_STORY, while a box without options
                // completes at once.
                if (dialogOptions.Count > 0) {
                    eventDispatcher.Dispatch(new GameplayUIEvent("HIDE_BOOKMARK_BUTTON", string.Empty));
                    BoxDialogOption chosenOption = GetDefaultChoice();
                    eventDispatcher.Dispatch(new StoryFlowEvent("DEFAULT_CHOICE_SELECTED", chosenOption));
                }
                else {
                    Complete();
                }
            }
        }

        /// <summary>
        /// Only called when there is at least one option, so the fallback to index 0 has an entry
        /// to return.
        /// </summary>
        BoxDialogOption GetDefaultChoice() {
            // If there's a default choice, Continue
            foreach (BoxDialogOption option in dialogOptions) { 
                if (option.isDefaultTimedChoice) {
                    return option;
                }
            }

            // No default choice: mark it as forced and return the first one
            isForcedChoice = true;

            if(dialogOptions != null && dialogOptions[0] != null)
                return dialogOptions[0];
            else
                return null;
        }

        /// <summary>
        /// Expects a StoryFlowEvent carrying the selected option, which may be null; it hides the
        /// bookmark button and stops the ticking before branching on whether the option is premium.
        /// </summary>
        void OnContinueStoryFlow(Event e)
		{
			StoryFlowEvent resultEvent = e as StoryFlowEvent;
			chosenOption = resultEvent.dialogOptionSelected;
            
            if (dialogOptions.Count > 0) {
                eventDispatcher.Dispatch(new GameplayUIEvent("HIDE_BOOKMARK_BUTTON", string.Empty));
            }
            
            if (tickingSound != null) {
                tickingSound.Stop();
            }

			if (chosenOption != null && chosenOption.tokenAnchor != null)
				tokenAnchor = chosenOption.tokenAnchor;

			// A premium choice only pauses the timer, since the purchase may fail and VerifyChoice
			// must then be able to resume it.
			if (chosenOption != null && !string.IsNullOrEmpty(chosenOption.premiumChoiceName))
			{
                if (boxAliveTime != null) {
                    // With a timer, choiceTime is the interval multiplied by 1000; without one, it
                    // is the elapsed real time since CountUptime.
                    choiceTime = boxAliveTime.interval * 1000;
                    boxAliveTime.pause = true;
                }
                else {
                    choiceTime = Time.realtimeSinceStartup - boxStartTime;
                }

                onChoiceSelected?.Invoke(this);
                onPremiumChoiceSelected(this);
                
            }
            else
            {
                if (boxAliveTime != null) {
                    // Kill wait since dialog is over
                    choiceTime = boxAliveTime.interval * 1000;
                    // Aborting with the stored token ends this interval, so OnTimeUpdate or
                    // OnAutoMove cannot fire after the command completes.
                    boxAliveTime.Abort(boxAliveTimeToken);
                }
                else {
                    choiceTime = Time.realtimeSinceStartup - boxStartTime;
                }
                onChoiceSelected?.Invoke(this);

                Complete();
            }
        }

        /// <summary>
        /// Finishes the premium flow: success aborts any timer, hides the box and completes, while
        /// failure resumes a paused countdown so the player can choose again; it does nothing else
        /// when there is no timer.
        /// </summary>
        public void VerifyChoice(bool isSuccess)
        {
            if (isSuccess)
            {
                if (boxAliveTime != null) {
                    // Kill wait since dialog is over
                    boxAliveTime.Abort(boxAliveTimeToken);
                }

                eventDispatcher.Dispatch(new UIBoxEvent("HIDE_CURRENT_BOX"));
                Complete();
            }
            else
            {
                // If choice was unsuccesfull, let them choose again.
                if (boxAliveTime != null) {
                    // Return to scene and keep ticking
                    boxAliveTime.pause = false;
                }
            }
        }

        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Removes both UI_BOX_SHOWN handlers, including OnUIBoxShown, which is only registered for
        /// timed or auto-continue boxes.
        /// </summary>
        public override void CleanListeners()
        {
            eventDispatcher.Unregister("CONTINUE_STORY", OnContinueStoryFlow);
            eventDispatcher.Unregister("UI_BOX_SHOWN", OnUIBoxShown);
            eventDispatcher.Unregister("UI_BOX_SHOWN", OnBoxShown);
        }

        public override bool IsTrackedAsScreen() {
            return true;
        }
    }
}
