/*
 * Asks the player to confirm or repeat a customization and exposes the answer in result.
 * Confirming hides the box and sends the customization character out, finishing only after the
 * exit completes; repeating finishes at once with result false. CleanListeners removes all three
 * handlers, including the exit handler that is registered only after a confirm.
 */
using System;
using GarraVel;

using Object=UnityEngine.Object;

namespace Stories
{
    public class ShowConfirmCustomizationCommand : StoriesUICommand
    {
        protected IEventDispatcher eventDispatcher;
        protected ArticyCharacter customizationCharacter;

        public ShowConfirmCustomizationCommand(ArticyCharacter customizationCharacter, IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
            this.customizationCharacter = customizationCharacter;
        }

        /// <summary>
        /// Set true on confirm and false on repeat, each before completion.
        /// </summary>
        public bool result;
        
        override public void Execute()
        {
            // With a null character none is shown, but the confirmation still appears.
            if (customizationCharacter != null)
            {
                eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.SHOW_CHARACTER_FOR_CUSTOMIZATION, customizationCharacter));
            }

            eventDispatcher.Register(UICustomizationEvent.REPEAT_CUSTOMZIATION, OnRepeatCustomization);
            eventDispatcher.Register(UICustomizationEvent.CONFIRM_CUSTOMZIATION, OnConfirmCustomization);
            eventDispatcher.Dispatch(new UICustomizationEvent(UICustomizationEvent.SHOW_CUSTOMIZATION_CONFIRMATION));
        }

        private void OnConfirmCustomization(Event obj)
        {
            result = true;
            // The exit handler is registered before the exit request so an immediate reply is not
            // missed; a CHARACTER_EXIT_COMPLETE from any character completes the command.
            eventDispatcher.Register(CharacterEvent.CHARACTER_EXIT_COMPLETE, OnCharacterExitComplete);
            eventDispatcher.Dispatch(UIBoxEvent.HIDE_CURRENT_BOX);
            eventDispatcher.Dispatch(new CharacterEvent(CharacterEvent.EXIT_CUSTOMIZATION_CHARACTER));
        }

        private void OnCharacterExitComplete(Event obj)
        {
            Complete();
        }

        private void OnRepeatCustomization(Event obj)
        {
            result = false;
            Complete();
        }

        public override bool IsValid()
        {
            return true;
        }

        public override void CleanListeners()
        {
            eventDispatcher.Unregister(UICustomizationEvent.REPEAT_CUSTOMZIATION, OnRepeatCustomization);
            eventDispatcher.Unregister(UICustomizationEvent.CONFIRM_CUSTOMZIATION, OnConfirmCustomization);
            eventDispatcher.Unregister(CharacterEvent.CHARACTER_EXIT_COMPLETE, OnCharacterExitComplete);
        }

        public override bool IsTrackedAsScreen()
        {
            return false;
        }

    }
}
