/*
 * Gives the character manager's event names through one class, drawn from the character,
 * frame-effect, multi-dialog, dialog-box, customization and mood-effect event classes. Since each
 * value is the source constant itself, a name here and its event class's field always compare
 * equal, so either may be used to register or dispatch.
 */
namespace Stories
{
    /// <summary>
    /// Event names the character manager sends and listens to; each value is the one its event
    /// class defines.
    /// </summary>
    public static class UIEvents
    {
        /// <summary>
        /// Entries are in ordinal order of name; placing a new one by that order keeps the list
        /// easy to check against the event classes.
        /// </summary>
        public const string CHARACTER_ENTER_COMPLETE = CharacterEvent.CHARACTER_ENTER_COMPLETE;
        public const string CHARACTER_EXIT_ALL_COMPLETE = CharacterEvent.CHARACTER_EXIT_ALL_COMPLETE;
        public const string CHARACTER_EXIT_COMPLETE = CharacterEvent.CHARACTER_EXIT_COMPLETE;
        public const string CHARACTER_SHOW_ALL_COMPLETE = CharacterEvent.CHARACTER_SHOW_ALL_COMPLETE;
        public const string CHARACTER_ZOOM_IN_COMPLETE = CharacterEvent.CHARACTER_ZOOM_IN_COMPLETE;
        public const string CHARACTER_ZOOM_OUT_COMPLETE = CharacterEvent.CHARACTER_ZOOM_OUT_COMPLETE;
        /// <summary>
        /// Frame-effect and multi-dialog names come from their own event classes, not from
        /// CharacterEvent.
        /// </summary>
        public const string DISABLE_FRAME_EFFECT = FramedCharacterEffectEvent.DISABLE_FRAME_EFFECT;
        public const string DISABLE_MULTI_DIALOG = MultiDialogModeEvent.DISABLE_MULTI_DIALOG;
        public const string ENABLE_FRAME_EFFECT = FramedCharacterEffectEvent.ENABLE_FRAME_EFFECT;
        public const string ENABLE_MULTI_DIALOG = MultiDialogModeEvent.ENABLE_MULTI_DIALOG;
        public const string ENTER_CHARACTER = CharacterEvent.ENTER_CHARACTER;
        public const string EXIT_ALL_CHARACTERS = CharacterEvent.EXIT_ALL_CHARACTERS;
        public const string EXIT_CHARACTER = CharacterEvent.EXIT_CHARACTER;
        public const string EXIT_CUSTOMIZATION_CHARACTER = CharacterEvent.EXIT_CUSTOMIZATION_CHARACTER;
        public const string EXIT_RIGHT_CHARACTER = CharacterEvent.EXIT_RIGHT_CHARACTER;
        /// <summary>
        /// The only dialog-box name here; it comes from UIBoxEvent.
        /// </summary>
        public const string HIDE_CURRENT_BOX = UIBoxEvent.HIDE_CURRENT_BOX;
        public const string SET_CHARACTER_AS_HIDDEN = CharacterEvent.SET_CHARACTER_AS_HIDDEN;
        public const string SET_CHARACTER_AS_SPEAKER = CharacterEvent.SET_CHARACTER_AS_SPEAKER;
        public const string SET_CHARACTER_MOOD = CharacterEvent.SET_CHARACTER_MOOD;
        /// <summary>
        /// This field's name is spelled differently from the CharacterEvent field it copies; code
        /// using this class must use the spelling written here.
        /// </summary>
        public const string SHOW_CHARACTER_FOR_CUSTOMZIATION = CharacterEvent.SHOW_CHARACTER_FOR_CUSTOMIZATION;
        public const string SHOW_CUSTOMIZATION_CONFIRMATION = UICustomizationEvent.SHOW_CUSTOMIZATION_CONFIRMATION;
        public const string SHOW_TEMP_HIDEN_CHARACTERS = CharacterEvent.SHOW_TEMP_HIDEN_CHARACTERS;
        public const string SPREAD_OUT_CHARACTERS = CharacterEvent.SPREAD_OUT_CHARACTERS;
        public const string SPREAD_OUT_CHARACTERS_COMPLETE = CharacterEvent.SPREAD_OUT_CHARACTERS_COMPLETE;
        /// <summary>
        /// The mood effect start comes from MoodEffectEvent, while SET_CHARACTER_MOOD comes from
        /// CharacterEvent.
        /// </summary>
        public const string START_MOOD_EFFECT = MoodEffectEvent.START_MOOD_EFFECT;
        public const string TEMP_HIDE_ALL_CHARACTERS = CharacterEvent.TEMP_HIDE_ALL_CHARACTERS;
        public const string UPDATE_CUSTOMIZATION_PREVIEW = UICustomizationEvent.UPDATE_CUSTOMIZATION_PREVIEW;
        public const string ZOOM_IN_CHARACTER = CharacterEvent.ZOOM_IN_CHARACTER;
        public const string ZOOM_OUT_CHARACTER = CharacterEvent.ZOOM_OUT_CHARACTER;
    }
}
