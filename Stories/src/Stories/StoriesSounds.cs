/*
 * Names sound effects and music tracks as members of an enum tagged with SoundIDEnum; values
 * follow declaration order.
 */
namespace Stories
{
    [SoundIDEnum]
    public enum StoriesSounds
    {
        MUSIC_GAMEPLAY_ACTION,
        BUTTON_ADD_CURRENCY,
        BUTTON_SETTINGS,
        BUTTON_STORE,
        BUTTON_BACK,
        BUTTON_CLOSE,
        BUTTON_GENERAL,
        BUTTON_HOME,
        BUTTON_PLAY,
        BUTTON_CHOICE,
        PLACE_BOOKMARK,
        SPEND_CURRENCY,
        ITEM_ADDED_TO_ACCOUNT,
        CHARACTER_TOKEN_COLLECTED,
        CHARACTER_SPECIAL_STORYLINE_UNLOCKED,
        CHAPTER_COMPLETE,
        POPUP_OPEN,
        TIMED_CHOICE_TICKING,
        POPUP_CLOSE,
        /// <summary>
        /// Values are implicit, so MUSIC_GAMEPLAY_ACTION is 0 and MUSIC_GAMEPLAY_CALMING is 20.
        /// </summary>
        MUSIC_GAMEPLAY_TRAGIC,
        MUSIC_GAMEPLAY_CALMING
    }
}
