/*
 * Drives the character customization UI: show the screen, element chosen, unaffordable premium
 * choice, confirmation, preview update, confirm and repeat. Overloads fill separate subsets: a
 * customized name, the character/type/slot/text setup, a chosen item, or an item with its slot.
 */
using GarraVel;
using SpilGames.Unity.Helpers.GameData;

namespace Stories
{
    public class UICustomizationEvent : Event
    {
        #region event names
        public const string SHOW_CUSTOMIZATION = "SHOW_CUSTOMIZATION";
        public const string CUSTOMIZATION_ELEMENT_CHOSEN = "CUSTOMIZATION_ELEMENT_CHOSEN";
        /// <summary>
        /// Its value is UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN, which differs from StoryFlowEvent's
        /// constant of the same identifier, so the two events cannot match on name.
        /// </summary>
        public const string UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN = "UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN";
        public const string SHOW_CUSTOMIZATION_CONFIRMATION = "SHOW_CUSTOMIZATION_CONFIRMATION";
        public const string UPDATE_CUSTOMIZATION_PREVIEW = "UPDATE_CUSTOMIZATION_PREVIEW";
        public const string CONFIRM_CUSTOMZIATION = "CONFIRM_CUSTOMZIATION";
        /// <summary>
        /// The identifier says REPEAT but the string value is CANCEL_CUSTOMZIATION; listeners must
        /// compare against this constant.
        /// </summary>
        public const string REPEAT_CUSTOMZIATION = "CANCEL_CUSTOMZIATION";
        #endregion event names

        #region event properties
        public string text;
        public ArticyCharacter customizationCharacter;
        /// <summary>
        /// The slot field keeps the spelling customiaztionSlot; both the setup and item-with-slot
        /// overloads set it.
        /// </summary>
        public GameConfigCustomizationSlot customiaztionSlot;
        public string customizationType;

        public string customizedName;

        public GameConfigCustomizationItem chosenItem;
        #endregion event properties

        #region constructors
        /// <summary>
        /// Leaves every payload field null, for events named without data.
        /// </summary>
        public UICustomizationEvent(string name, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog) { }

        /// <summary>
        /// Sets only customizedName.
        /// </summary>
        public UICustomizationEvent(string name, string customizedName, bool cancelable = false, bool dontLog = false) 
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
                this.customizedName = customizedName;
        }

        /// <summary>
        /// Sets up a customization screen; the argument order (character, type, slot, text) differs
        /// from the field assignment order, so callers must follow the parameter list.
        /// </summary>
        public UICustomizationEvent(string name, ArticyCharacter customizationCharacter, string customizationType, GameConfigCustomizationSlot customiaztionSlot, string text, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog) 
        {
            this.text = text;
            this.customizationCharacter = customizationCharacter;
            this.customiaztionSlot = customiaztionSlot;
            this.customizationType = customizationType;
        }

        /// <summary>
        /// Sets only chosenItem; the slot stays null.
        /// </summary>
        public UICustomizationEvent(string name, GameConfigCustomizationItem chosenItem, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.chosenItem = chosenItem;
        }

        /// <summary>
        /// Sets chosenItem together with the slot it belongs to.
        /// </summary>
        public UICustomizationEvent(string name, GameConfigCustomizationItem chosenItem, GameConfigCustomizationSlot customiaztionSlot, bool cancelable = false, bool dontLog = false)
        : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.chosenItem = chosenItem;
            this.customiaztionSlot = customiaztionSlot;
        }
        #endregion constructors

    }
}
