/*
 * Names each popup by an enum member, numbered implicitly from 0 in declaration order, so adding
 * members at the end keeps existing values, while inserting or reordering shifts every later one.
 */
namespace Stories {
    public enum StoriesPopups
    {
        /// <summary>
        /// RestartPopup is 0, so it is the value any unset StoriesPopups field holds.
        /// </summary>
        RestartPopup,
        NotEnoughKeys,
        NotEnoughCurrencyPopup,
        ChapterLoadErrorPopup,
        PlaceBookmarkPopup,
        SettingsPopup,
        ManageAccountPopup,
        FBConnectResultPopup,
        SupportPopup,
        InitializationErrorPopup,
        RegulationsPopup,
        ConnectionErrorPopup,
        TokenChaptersPopup,
        GooglePlayLogoutPopup,
        ChapterRewardPopup,
        PushNotificationRewardPopup,
        GameExitPopup,
        RateBookPopup,
        VideoAdsPopup,
        NewVersionRequiredPopup,
        SnippetsTutorialPopup,
        CommingSoonPopup,
        VisitLibraryPopup,
        AutoPlayTutorialPopup,
        DownloadBundlesPopup,
        ForceUpdatePopup,
        SendYourStoryPopup,
        AchievementsPopup,
        ContextualCurrencyPopup,
        RestoreBookmarkPopup,
        DiamondsGiftPopup
    }
}
