/*
 * Lets code name game-wide events through one class instead of the several event classes that
 * define them. Because the fields are const, callers embed the string when they are compiled, so
 * changing a source constant needs them rebuilt too.
 */
namespace Stories
{
    /// <summary>
    /// One catalogue of the game-wide event names; each value is the one its event class defines.
    /// </summary>
    public static class StoriesEvents
    {
        /// <summary>
        /// Each initializer must itself be a const string, as C# accepts only constant expressions
        /// here; entries are in ordinal order of name.
        /// </summary>
        public const string AUTHORIZATION_COMPLETE = SocialPlatformEvent.AUTHORIZATION_COMPLETE;
        public const string BOOKMARK_PLACED = GameplayUIEvent.BOOKMARK_PLACED;
        public const string BOOK_COMPLETED = AchievementEvent.BOOK_COMPLETED;
        public const string BUNDLES_UPDATED = ShopEvent.BUNDLES_UPDATED;
        public const string BUNDLE_BOUGHT = ShopEvent.BUNDLE_BOUGHT;
        public const string BUY_CHAPTER = NavigationEvents.BUY_CHAPTER;
        public const string CHAPTER_COMPLETED = AchievementEvent.CHAPTER_COMPLETED;
        public const string CHAPTER_START = NavigationEvents.CHAPTER_START;
        public const string CONNECT_COMPLETE = FBConnectEvent.CONNECT_COMPLETE;
        /// <summary>
        /// Same value as DiamondsEvent's constant, so listeners registered under either name get
        /// the same events.
        /// </summary>
        public const string DIAMONDS_UPDATED = DiamondsEvent.DIAMONDS_UPDATED;
        public const string FACEBOOK_LOGIN = AchievementEvent.FACEBOOK_LOGIN;
        public const string IAP_PACKAGE_CLICKED = IAPEvent.IAP_PACKAGE_CLICKED;
        public const string PREMIUM_CHOICE_SELECTED = AchievementEvent.PREMIUM_CHOICE_SELECTED;
        public const string SNIPPET_TOKEN_UNLOCKED = AchievementEvent.SNIPPET_TOKEN_UNLOCKED;
        public const string SNIPPET_UNLOCKED = AchievementEvent.SNIPPET_UNLOCKED;
        public const string START_POPUP_DIAMOND_ANIMATION = GameplayUIEvent.START_POPUP_DIAMOND_ANIMATION;
        public const string TOKEN_CLAIMED = TokenEvent.TOKEN_CLAIMED;
        public const string UPDATE_KEY_VALUE = KeysEvent.UPDATE_KEY_VALUE;
        public const string UPDATE_NEXT_KEY_TIME = KeysEvent.UPDATE_NEXT_KEY_TIME;
    }
}
