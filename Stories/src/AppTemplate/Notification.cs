/*
 * Gathers the event-name strings for the dialog box code into one class, each copied from a const
 * field of an event class in the Stories namespace. A const initializer must itself be a constant,
 * so every referenced field is a compile-time constant, and its value is built into this class and
 * into any code compiled against it. Members are sorted by name, not grouped by source class, so
 * events from one class are spread through the list.
 */
namespace AppTemplate
{
    /// <summary>
    /// Event names the dialog box manager sends and listens to; each value is the one its event
    /// class defines.
    /// </summary>
    public static class Notification
    {
        /// <summary>
        /// A string-keyed dispatcher matches names by value, so a listener registered under this
        /// name also receives events dispatched with the AutoPlayEvent field directly.
        /// </summary>
        public const string AUTOPLAY_LEVEL_CHANGED = Stories.AutoPlayEvent.AUTOPLAY_LEVEL_CHANGED;
        public const string AUTOPLAY_TEXT_COMPLETED = Stories.AutoPlayEvent.AUTOPLAY_TEXT_COMPLETED;
        public const string BOOKMARK_PLACED = Stories.GameplayUIEvent.BOOKMARK_PLACED;
        public const string CANCEL_CUSTOMZIATION = Stories.UICustomizationEvent.REPEAT_CUSTOMZIATION;
        public const string CONFIRM_CUSTOMZIATION = Stories.UICustomizationEvent.CONFIRM_CUSTOMZIATION;
        public const string CONTINUE_STORY = Stories.StoryFlowEvent.CONTINUE_STORY;
        public const string CUSTOMIZATION_ELEMENT_CHOSEN = Stories.UICustomizationEvent.CUSTOMIZATION_ELEMENT_CHOSEN;
        public const string CUSTOMZIATION_UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN = Stories.StoryFlowEvent.UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN;
        public const string DEFAULT_CHOICE_SELECTED = Stories.StoryFlowEvent.DEFAULT_CHOICE_SELECTED;
        /// <summary>
        /// The three diamond events come from one source class. Because they are constants, a
        /// change to their strings there reaches code using this class only after that code is
        /// compiled again.
        /// </summary>
        public const string DIAMONDS_ADDED = Stories.DiamondsEvent.DIAMONDS_ADDED;
        public const string DIAMONDS_SPENT = Stories.DiamondsEvent.DIAMONDS_SPENT;
        public const string DIAMONDS_UPDATED = Stories.DiamondsEvent.DIAMONDS_UPDATED;
        public const string DISABLE_FRAME_EFFECT = Stories.FramedCharacterEffectEvent.DISABLE_FRAME_EFFECT;
        public const string ENABLE_FRAME_EFFECT = Stories.FramedCharacterEffectEvent.ENABLE_FRAME_EFFECT;
        public const string HIDE_BOOKMARK_BUTTON = Stories.GameplayUIEvent.HIDE_BOOKMARK_BUTTON;
        /// <summary>
        /// Each show or hide name and its _COMPLETE counterpart are separate strings, so a listener
        /// that needs both the request and its completion must register for each one.
        /// </summary>
        public const string HIDE_CHIRRUP = Stories.ChirrupModeEvent.HIDE_CHIRRUP;
        public const string HIDE_CHIRRUP_COMPLETE = Stories.ChirrupModeEvent.HIDE_CHIRRUP_COMPLETE;
        public const string HIDE_CURRENT_BOX = Stories.UIBoxEvent.HIDE_CURRENT_BOX;
        /// <summary>
        /// The messenger names come in the same show and hide pairs, each with a separate
        /// completion name, as the chirrup ones do.
        /// </summary>
        public const string HIDE_MESSANGER = Stories.MessangerModeEvent.HIDE_MESSANGER;
        public const string HIDE_MESSANGER_COMPLETE = Stories.MessangerModeEvent.HIDE_MESSANGER_COMPLETE;
        public const string HIDE_UI_TOGGLE = Stories.HideUIEvent.HIDE_UI_TOGGLE;
        public const string REGISTER_BOOKMARK_DESTINATION = Stories.GameplayUIEvent.REGISTER_BOOKMARK_DESTINATION;
        public const string SET_CHARACTER_MOOD = Stories.CharacterEvent.SET_CHARACTER_MOOD;
        public const string SHOW_BOOKMARK_BUTTON = Stories.GameplayUIEvent.SHOW_BOOKMARK_BUTTON;
        public const string SHOW_CHIRRUP = Stories.ChirrupModeEvent.SHOW_CHIRRUP;
        public const string SHOW_CHIRRUP_COMPLETE = Stories.ChirrupModeEvent.SHOW_CHIRRUP_COMPLETE;
        public const string SHOW_CUSTOMIZATION = Stories.UICustomizationEvent.SHOW_CUSTOMIZATION;
        public const string SHOW_CUSTOMIZATION_CONFIRMATION = Stories.UICustomizationEvent.SHOW_CUSTOMIZATION_CONFIRMATION;
        public const string SHOW_EMOJI = Stories.UIBoxEvent.SHOW_EMOJI;
        public const string SHOW_INCOMMING_CALL = Stories.UIBoxEvent.SHOW_INCOMMING_CALL;
        public const string SHOW_ITEM = Stories.UIBoxEvent.SHOW_ITEM;
        public const string SHOW_MESSANGER = Stories.MessangerModeEvent.SHOW_MESSANGER;
        public const string SHOW_MESSANGER_COMPLETE = Stories.MessangerModeEvent.SHOW_MESSANGER_COMPLETE;
        /// <summary>
        /// Seven members take their values from UIBoxEvent; they are spread through the list
        /// because members are sorted by name.
        /// </summary>
        public const string SHOW_UI_BOX = Stories.UIBoxEvent.SHOW_UI_BOX;
        public const string UI_BOX_SHOWN = Stories.UIBoxEvent.UI_BOX_SHOWN;
        public const string UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN = Stories.UICustomizationEvent.UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN;
        public const string UPDATE_BOX_TIME = Stories.UIBoxEvent.UPDATE_BOX_TIME;
        public const string UPDATE_CUSTOMIZATION_PREVIEW = Stories.UICustomizationEvent.UPDATE_CUSTOMIZATION_PREVIEW;
    }
}
