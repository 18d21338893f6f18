/*
 * Opens the customization UI for one character and slot, records how long the player took, and
 * keeps the chosen item or typed name in public fields. A NAME slot clears characters from the
 * stage instead of showing the character. A chosen premium item pauses the command: it calls
 * onPremiumChoiceSelected and waits for VerifyChoice to report success before completing.
 */
using System;
using GarraVel;

using Object=UnityEngine.Object;

namespace Stories
{
	public class ShowCustomizationCommand : StoriesUICommand
	{
        public ArticyCharacter customizationCharacter { get; protected set; }
        public GameConfigCustomizationSlot customiaztionSlot { get; protected set; }
        public string customizationType { get; protected set; }
		protected IEventDispatcher eventDispatcher;
        protected string message;

		public GameConfigCustomizationItem customizationItem;
        public string customizedName;
        public float choiceTime { get; protected set; }
		public Action<ShowCustomizationCommand> onPremiumChoiceSelected;

        /// <summary>
        /// Real time when the UI was opened; realtimeSinceStartup is not affected by time scale, so
        /// paused time still counts toward choiceTime.
        /// </summary>
        protected float boxStartTime;

		public ShowCustomizationCommand(ArticyCharacter customizationCharacter, string customizationType, GameConfigCustomizationSlot slot, string message, IEventDispatcher eventDispatcher)
		{
			this.eventDispatcher = eventDispatcher;
            this.customizationCharacter = customizationCharacter;
            this.customiaztionSlot = slot;
            this.customizationType = customizationType;
            this.message = message;
		}


		override public void Execute()
		{
            eventDispatcher.Register(UICustomizationEvent.CUSTOMIZATION_ELEMENT_CHOSEN, OnContinueStoryFlow);

            if (customiaztionSlot != GameConfigCustomizationSlot.NAME)
            {
                eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.SHOW_CHARACTER_FOR_CUSTOMIZATION, customizationCharacter));
            }
            else
            {
                eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.EXIT_CUSTOMIZATION_CHARACTER));
                eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.EXIT_ALL_CHARACTERS));
            }
            eventDispatcher.Dispatch(new UICustomizationEvent(UICustomizationEvent.SHOW_CUSTOMIZATION, customizationCharacter, customizationType, customiaztionSlot, message, false, false));
            boxStartTime = UnityEngine.Time.realtimeSinceStartup;
		}


		/// <summary>
		/// choiceTime is real seconds since Execute; e.g. opened at 12.0 and chosen at 15.5 gives
		/// 3.5.
		/// </summary>
		private void OnContinueStoryFlow(Event obj)
		{
            choiceTime = UnityEngine.Time.realtimeSinceStartup - boxStartTime;

            if (customiaztionSlot != GameConfigCustomizationSlot.NAME)
            {
                customizationItem = (obj as UICustomizationEvent).chosenItem;

                // A premium item leaves the command running and the listener registered, so a
                // later choice calls this handler again; with no onPremiumChoiceSelected set,
                // nothing completes it here.
                if (customizationItem != null && !string.IsNullOrEmpty(customizationItem.premiumItemName))
                {
                    if (onPremiumChoiceSelected != null)
                        onPremiumChoiceSelected.Invoke(this);

                    return;
                }
                Complete();
            }
            else
            {
                customizedName = (obj as UICustomizationEvent).customizedName;
                Complete();
            }
		}

        /// <summary>
        /// A false result does nothing, so the command keeps waiting for another chosen element.
        /// </summary>
        public void VerifyChoice(bool isSuccess)
        {
            if (isSuccess)
            {
                eventDispatcher.Dispatch(new UIBoxEvent(UIBoxEvent.HIDE_CURRENT_BOX));
                Complete();
            }
        }

		public override bool IsValid()
		{
            // A null character or NONE slot is invalid, even for the NAME slot.
            return customizationCharacter != null && customiaztionSlot != GameConfigCustomizationSlot.NONE;
        }


		public override void CleanListeners()
		{
            eventDispatcher.Unregister(UICustomizationEvent.CUSTOMIZATION_ELEMENT_CHOSEN, OnContinueStoryFlow);
		}

		public override bool IsTrackedAsScreen ()
		{
			return false;
		}
	}
}
