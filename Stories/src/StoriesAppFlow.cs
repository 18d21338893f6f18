/*
 * Builds the app's navigation graph as a state machine: one state object per screen or loading
 * step, one Transition per allowed move, and each transition bound to the trigger field on its
 * source state. The flow begins at start, moves to loginState, and from there goes to the book
 * viewer, chapter viewer, gameplay or tutorial. Some moves pass through LoadNextSceneState
 * instances given LoadingScene and a target scene name, and others through InitializeViewState
 * instances given a view name. The constructor has to create the states before the transitions
 * that reference them, and the transitions before binding them.
 */
using AppTemplateMaxi;
using GarraVel;
using Stories;
using InitState = Stories.InitState;
using InitializeViewState = Stories.InitializeViewState;
using GameplayState = Stories.GameplayState;

public class StoriesAppFlow : StateMachine
{
    /// <summary>
    /// Each state is built once in the constructor and, being readonly, is never replaced; several
    /// states share a type and differ only in the arguments passed to them.
    /// </summary>
    public readonly InitState start;
    /// <summary>
    /// Entered only from gameplay, and leads only to gamaplayChapterOverviewOverview.
    /// </summary>
    public readonly InitGameplayChapterOverviewState initGameplayChapterOverview;
    /// <summary>
    /// Reached from gameplay, loginState and gamaplayChapterOverviewOverview, and from a failed
    /// initGameplay; although it is built with the BookViewer scene, it continues to
    /// initChapterViewer.
    /// </summary>
    public readonly LoadNextSceneState returnToBookViewer;
    /// <summary>
    /// A second ChapterOverviewState used after gameplay; its toNextView leads to
    /// returnToBookViewer, whereas chapterOverview's leads to backToChapterOverview.
    /// </summary>
    public readonly ChapterOverviewState gamaplayChapterOverviewOverview;
    /// <summary>
    /// Entered from bookViewer, chapterViewer, tokenChapterScreen, tutorialChooseBook and
    /// loginState.
    /// </summary>
    public readonly LoadNextSceneState initGameplay;
    public readonly GameplayState gameplay;
    /// <summary>
    /// Its four exits use to-prefixed triggers: toShop, toSChapterViewer, toGameplay and
    /// toBookViewer.
    /// </summary>
    public readonly TokenChapterScreenState tokenChapterScreen;
    /// <summary>
    /// The first state after start; it has exits to the book viewer, chapter viewer, gameplay and
    /// tutorial.
    /// </summary>
    public readonly LoginState loginState;
    public readonly InitChapterViewerState initChapterViewer;
    /// <summary>
    /// A hub reached from initChapterViewer and backToChapterOverview, with exits to the book
    /// viewer, gameplay, chapter overview, shop and token chapters.
    /// </summary>
    public readonly ChapterViewer chapterViewer;
    /// <summary>
    /// Initializes the TokenChapterScreen view; entered from shop and chapterViewer.
    /// </summary>
    public readonly InitTokenCharacterScreenState initTokenChapters;
    public readonly InitializeViewState initializeChapterOverview;
    public readonly ChapterOverviewState chapterOverview;
    /// <summary>
    /// Has four exits, each leading to a loading or initializing state rather than straight to
    /// another screen.
    /// </summary>
    public readonly BookViewerState bookViewer;
    public readonly LoadNextSceneState initTutorialChooseBook;
    /// <summary>
    /// Leaves either into initGameplay through onStartBook or into initBookViewer.
    /// </summary>
    public readonly TutorialChooseBookState tutorialChooseBook;
    public readonly LoadNextSceneState initBookViewer;
    public readonly InitializeViewState initShopView;
    /// <summary>
    /// Its chapter viewer exit goes through backToChapterOverview, and its book viewer exit goes
    /// through showBookViewer.
    /// </summary>
    public readonly ShopState shop;
    /// <summary>
    /// Initializes the ChapterViewer view, not a chapter overview, and then enters chapterViewer.
    /// </summary>
    public readonly InitializeViewState backToChapterOverview;
    /// <summary>
    /// The shared entry to bookViewer from shop, chapterViewer, tokenChapterScreen and
    /// initBookViewer.
    /// </summary>
    public readonly InitializeViewState showBookViewer;

    /// <summary>
    /// Each Transition pairs a source state with a target state and is later assigned to exactly
    /// one trigger field; the field names spell out source, target and trigger.
    /// </summary>
    public readonly Transition transition_from_showBookViewer_to_bookViewer_onComplete;
    public readonly Transition transition_from_start_to_loginState_onInitComplete;
    public readonly Transition transition_from_gamaplayChapterOverviewOverview_to_returnToBookViewer_toNextView;
    public readonly Transition transition_from_backToChapterOverview_to_chapterViewer_onComplete;
    public readonly Transition transition_from_initShopView_to_shop_onComplete;
    public readonly Transition transition_from_initGameplay_to_gameplay_onComplete;
    public readonly Transition transition_from_initGameplay_to_returnToBookViewer_onFail;
    public readonly Transition transition_from_initTutorialChooseBook_to_tutorialChooseBook_onComplete;
    public readonly Transition transition_from_tutorialChooseBook_to_initGameplay_onStartBook;
    public readonly Transition transition_from_tutorialChooseBook_to_initBookViewer_onGoToTutorialScreen;
    public readonly Transition transition_from_shop_to_showBookViewer_onGoToBookViewer;
    public readonly Transition transition_from_shop_to_backToChapterOverview_onGoToChapterViewer;
    public readonly Transition transition_from_shop_to_initTokenChapters_onGoToTokenChapterScreen;
    public readonly Transition transition_from_returnToBookViewer_to_initChapterViewer_onComplete;
    public readonly Transition transition_from_initGameplayChapterOverview_to_gamaplayChapterOverviewOverview_onComplete;
    public readonly Transition transition_from_gameplay_to_initBookViewer_onGoToBookViewer;
    public readonly Transition transition_from_gameplay_to_returnToBookViewer_onGoToChapterViewer;
    public readonly Transition transition_from_gameplay_to_initGameplayChapterOverview_onGoToChapterOverview;
    public readonly Transition transition_from_tokenChapterScreen_to_initShopView_toShop;
    public readonly Transition transition_from_tokenChapterScreen_to_initChapterViewer_toSChapterViewer;
    public readonly Transition transition_from_tokenChapterScreen_to_initGameplay_toGameplay;
    public readonly Transition transition_from_tokenChapterScreen_to_showBookViewer_toBookViewer;
    public readonly Transition transition_from_loginState_to_initBookViewer_onGoToBookViewer;
    public readonly Transition transition_from_loginState_to_returnToBookViewer_onGoToChapterViewer;
    public readonly Transition transition_from_loginState_to_initGameplay_onGoToCGameplay;
    public readonly Transition transition_from_loginState_to_initTutorialChooseBook_onShowTutorialScreen;
    public readonly Transition transition_from_initChapterViewer_to_chapterViewer_onComplete;
    public readonly Transition transition_from_chapterViewer_to_showBookViewer_onGoToBookViewer;
    public readonly Transition transition_from_chapterViewer_to_initGameplay_onGoToGameplay;
    public readonly Transition transition_from_chapterViewer_to_initializeChapterOverview_onGoToChapterOverview;
    public readonly Transition transition_from_chapterViewer_to_initShopView_onGoToShop;
    public readonly Transition transition_from_chapterViewer_to_initTokenChapters_onGoToTokenChapters;
    public readonly Transition transition_from_initTokenChapters_to_tokenChapterScreen_onComplete;
    public readonly Transition transition_from_initializeChapterOverview_to_chapterOverview_onComplete;
    public readonly Transition transition_from_chapterOverview_to_backToChapterOverview_toNextView;
    public readonly Transition transition_from_bookViewer_to_initShopView_onGoToShop;
    public readonly Transition transition_from_bookViewer_to_initChapterViewer_onGoToChapterViewer;
    public readonly Transition transition_from_bookViewer_to_initGameplay_onGoToGameplay;
    public readonly Transition transition_from_bookViewer_to_initializeChapterOverview_onGoToChapterOverview;
    public readonly Transition transition_from_initBookViewer_to_showBookViewer_onComplete;

    /// <summary>
    /// Every state receives this machine and the same gameComponents container.
    /// </summary>
    public StoriesAppFlow(GameComponents gameComponents)
    {
        // States built without a name argument, such as InitState and LoginState, receive only the
        // machine and the components.
        start = new InitState(this, gameComponents);
        // Where a name is passed, it is the field's own name as a string, together with a view or
        // scene name where one is given.
        initChapterViewer = new InitChapterViewerState(this, "initChapterViewer", "ChapterViewer", gameComponents);
        chapterViewer = new ChapterViewer(this, gameComponents);
        loginState = new LoginState(this, gameComponents);
        gameplay = new GameplayState(this, gameComponents);
        tokenChapterScreen = new TokenChapterScreenState(this, "tokenChapterScreen", gameComponents);
        bookViewer = new BookViewerState(this, gameComponents);
        // initBookViewer and returnToBookViewer are built with identical arguments apart from
        // their names; only their bound onComplete transitions tell them apart.
        initBookViewer = new LoadNextSceneState(this, "initBookViewer", "LoadingScene", "BookViewer", true, 1, 0, gameComponents);
        chapterOverview = new ChapterOverviewState(this, "chapterOverview", gameComponents);
        initTokenChapters = new InitTokenCharacterScreenState(this, "initTokenChapters", "TokenChapterScreen", gameComponents);
        initializeChapterOverview = new InitializeViewState(this, "initializeChapterOverview", "ChapterOverview", gameComponents);
        // initShopView, initializeChapterOverview, backToChapterOverview and showBookViewer are
        // InitializeViewState instances that differ in name and in view: StoreViewer,
        // ChapterOverview, ChapterViewer and BookViewer.
        initShopView = new InitializeViewState(this, "initShopView", "StoreViewer", gameComponents);
        // initGameplay targets the Gameplay scene and is the only state here given an onFail
        // transition.
        initGameplay = new LoadNextSceneState(this, "initGameplay", "LoadingScene", "Gameplay", true, 1, 9, gameComponents);
        backToChapterOverview = new InitializeViewState(this, "backToChapterOverview", "ChapterViewer", gameComponents);
        showBookViewer = new InitializeViewState(this, "showBookViewer", "BookViewer", gameComponents);
        // Uses the same type as chapterOverview; as a separate instance, this post-gameplay
        // overview can exit to a different state.
        gamaplayChapterOverviewOverview = new ChapterOverviewState(this, "gamaplayChapterOverviewOverview", gameComponents);
        returnToBookViewer = new LoadNextSceneState(this, "returnToBookViewer", "LoadingScene", "BookViewer", true, 1, 0, gameComponents);
        initGameplayChapterOverview = new InitGameplayChapterOverviewState(this, "initGameplayChapterOverview", gameComponents);
        shop = new ShopState(this, gameComponents);
        // loginState reaches tutorialChooseBook only through this loading state.
        initTutorialChooseBook = new LoadNextSceneState(this, "initTutorialChooseBook", "LoadingScene", "TutorialChooseBook", true, 1, 1, gameComponents);
        tutorialChooseBook = new TutorialChooseBookState(this, gameComponents);

        // Each Transition is given its source and target here; the bindings below decide which
        // trigger on the source uses it.
        transition_from_showBookViewer_to_bookViewer_onComplete = new Transition(showBookViewer, bookViewer);
        transition_from_start_to_loginState_onInitComplete = new Transition(start, loginState);
        transition_from_gamaplayChapterOverviewOverview_to_returnToBookViewer_toNextView = new Transition(gamaplayChapterOverviewOverview, returnToBookViewer);
        transition_from_backToChapterOverview_to_chapterViewer_onComplete = new Transition(backToChapterOverview, chapterViewer);
        transition_from_initShopView_to_shop_onComplete = new Transition(initShopView, shop);
        transition_from_initGameplay_to_gameplay_onComplete = new Transition(initGameplay, gameplay);
        // When loading Gameplay fails, the flow falls back through returnToBookViewer to the
        // chapter viewer.
        transition_from_initGameplay_to_returnToBookViewer_onFail = new Transition(initGameplay, returnToBookViewer);
        transition_from_initTutorialChooseBook_to_tutorialChooseBook_onComplete = new Transition(initTutorialChooseBook, tutorialChooseBook);
        transition_from_tutorialChooseBook_to_initGameplay_onStartBook = new Transition(tutorialChooseBook, initGameplay);
        // onGoToTutorialScreen leads to initBookViewer, the same loading state that loginState
        // uses for its book viewer exit.
        transition_from_tutorialChooseBook_to_initBookViewer_onGoToTutorialScreen = new Transition(tutorialChooseBook, initBookViewer);
        transition_from_shop_to_showBookViewer_onGoToBookViewer = new Transition(shop, showBookViewer);
        transition_from_shop_to_backToChapterOverview_onGoToChapterViewer = new Transition(shop, backToChapterOverview);
        transition_from_shop_to_initTokenChapters_onGoToTokenChapterScreen = new Transition(shop, initTokenChapters);
        transition_from_returnToBookViewer_to_initChapterViewer_onComplete = new Transition(returnToBookViewer, initChapterViewer);
        transition_from_initGameplayChapterOverview_to_gamaplayChapterOverviewOverview_onComplete = new Transition(initGameplayChapterOverview, gamaplayChapterOverviewOverview);
        transition_from_gameplay_to_initBookViewer_onGoToBookViewer = new Transition(gameplay, initBookViewer);
        transition_from_gameplay_to_returnToBookViewer_onGoToChapterViewer = new Transition(gameplay, returnToBookViewer);
        transition_from_gameplay_to_initGameplayChapterOverview_onGoToChapterOverview = new Transition(gameplay, initGameplayChapterOverview);
        transition_from_tokenChapterScreen_to_initShopView_toShop = new Transition(tokenChapterScreen, initShopView);
        // toSChapterViewer goes to initChapterViewer, while shop's chapter exit goes to
        // backToChapterOverview; both end in chapterViewer.
        transition_from_tokenChapterScreen_to_initChapterViewer_toSChapterViewer = new Transition(tokenChapterScreen, initChapterViewer);
        transition_from_tokenChapterScreen_to_initGameplay_toGameplay = new Transition(tokenChapterScreen, initGameplay);
        // Like shop, tokenChapterScreen reaches bookViewer through showBookViewer rather than
        // initBookViewer.
        transition_from_tokenChapterScreen_to_showBookViewer_toBookViewer = new Transition(tokenChapterScreen, showBookViewer);
        transition_from_loginState_to_initBookViewer_onGoToBookViewer = new Transition(loginState, initBookViewer);
        transition_from_loginState_to_returnToBookViewer_onGoToChapterViewer = new Transition(loginState, returnToBookViewer);
        transition_from_loginState_to_initGameplay_onGoToCGameplay = new Transition(loginState, initGameplay);
        transition_from_loginState_to_initTutorialChooseBook_onShowTutorialScreen = new Transition(loginState, initTutorialChooseBook);
        transition_from_initChapterViewer_to_chapterViewer_onComplete = new Transition(initChapterViewer, chapterViewer);
        transition_from_chapterViewer_to_showBookViewer_onGoToBookViewer = new Transition(chapterViewer, showBookViewer);
        transition_from_chapterViewer_to_initGameplay_onGoToGameplay = new Transition(chapterViewer, initGameplay);
        transition_from_chapterViewer_to_initializeChapterOverview_onGoToChapterOverview = new Transition(chapterViewer, initializeChapterOverview);
        transition_from_chapterViewer_to_initShopView_onGoToShop = new Transition(chapterViewer, initShopView);
        transition_from_chapterViewer_to_initTokenChapters_onGoToTokenChapters = new Transition(chapterViewer, initTokenChapters);
        transition_from_initTokenChapters_to_tokenChapterScreen_onComplete = new Transition(initTokenChapters, tokenChapterScreen);
        transition_from_initializeChapterOverview_to_chapterOverview_onComplete = new Transition(initializeChapterOverview, chapterOverview);
        transition_from_chapterOverview_to_backToChapterOverview_toNextView = new Transition(chapterOverview, backToChapterOverview);
        transition_from_bookViewer_to_initShopView_onGoToShop = new Transition(bookViewer, initShopView);
        transition_from_bookViewer_to_initChapterViewer_onGoToChapterViewer = new Transition(bookViewer, initChapterViewer);
        transition_from_bookViewer_to_initGameplay_onGoToGameplay = new Transition(bookViewer, initGameplay);
        transition_from_bookViewer_to_initializeChapterOverview_onGoToChapterOverview = new Transition(bookViewer, initializeChapterOverview);
        // This is initBookViewer's only outgoing transition; bookViewer itself is entered only
        // from showBookViewer.
        transition_from_initBookViewer_to_showBookViewer_onComplete = new Transition(initBookViewer, showBookViewer);

        // Each binding puts a transition into the trigger field of the state it starts from, so
        // that field names its destination.
        showBookViewer.onComplete = transition_from_showBookViewer_to_bookViewer_onComplete;
        start.onInitComplete = transition_from_start_to_loginState_onInitComplete;
        gamaplayChapterOverviewOverview.toNextView = transition_from_gamaplayChapterOverviewOverview_to_returnToBookViewer_toNextView;
        backToChapterOverview.onComplete = transition_from_backToChapterOverview_to_chapterViewer_onComplete;
        initShopView.onComplete = transition_from_initShopView_to_shop_onComplete;
        initGameplay.onComplete = transition_from_initGameplay_to_gameplay_onComplete;
        initGameplay.onFail = transition_from_initGameplay_to_returnToBookViewer_onFail;
        initTutorialChooseBook.onComplete = transition_from_initTutorialChooseBook_to_tutorialChooseBook_onComplete;
        // The tutorial's start-book trigger uses the same initGameplay as every other route into
        // gameplay.
        tutorialChooseBook.onStartBook = transition_from_tutorialChooseBook_to_initGameplay_onStartBook;
        tutorialChooseBook.onGoToTutorialScreen = transition_from_tutorialChooseBook_to_initBookViewer_onGoToTutorialScreen;
        shop.onGoToBookViewer = transition_from_shop_to_showBookViewer_onGoToBookViewer;
        shop.onGoToChapterViewer = transition_from_shop_to_backToChapterOverview_onGoToChapterViewer;
        shop.onGoToTokenChapterScreen = transition_from_shop_to_initTokenChapters_onGoToTokenChapterScreen;
        // Trace of gameplay.onGoToChapterViewer: returnToBookViewer, then initChapterViewer, then
        // chapterViewer.
        returnToBookViewer.onComplete = transition_from_returnToBookViewer_to_initChapterViewer_onComplete;
        initGameplayChapterOverview.onComplete = transition_from_initGameplayChapterOverview_to_gamaplayChapterOverviewOverview_onComplete;
        gameplay.onGoToBookViewer = transition_from_gameplay_to_initBookViewer_onGoToBookViewer;
        gameplay.onGoToChapterViewer = transition_from_gameplay_to_returnToBookViewer_onGoToChapterViewer;
        // Trace of gameplay.onGoToChapterOverview: initGameplayChapterOverview, then
        // gamaplayChapterOverviewOverview, whose toNextView leads into returnToBookViewer and on
        // to chapterViewer.
        gameplay.onGoToChapterOverview = transition_from_gameplay_to_initGameplayChapterOverview_onGoToChapterOverview;
        tokenChapterScreen.toShop = transition_from_tokenChapterScreen_to_initShopView_toShop;
        tokenChapterScreen.toSChapterViewer = transition_from_tokenChapterScreen_to_initChapterViewer_toSChapterViewer;
        tokenChapterScreen.toGameplay = transition_from_tokenChapterScreen_to_initGameplay_toGameplay;
        tokenChapterScreen.toBookViewer = transition_from_tokenChapterScreen_to_showBookViewer_toBookViewer;
        loginState.onGoToBookViewer = transition_from_loginState_to_initBookViewer_onGoToBookViewer;
        // loginState's chapter viewer exit reuses returnToBookViewer instead of going to
        // initChapterViewer directly.
        loginState.onGoToChapterViewer = transition_from_loginState_to_returnToBookViewer_onGoToChapterViewer;
        loginState.onGoToCGameplay = transition_from_loginState_to_initGameplay_onGoToCGameplay;
        loginState.onShowTutorialScreen = transition_from_loginState_to_initTutorialChooseBook_onShowTutorialScreen;
        initChapterViewer.onComplete = transition_from_initChapterViewer_to_chapterViewer_onComplete;
        // chapterViewer returns to the book viewer through showBookViewer, without a
        // LoadNextSceneState.
        chapterViewer.onGoToBookViewer = transition_from_chapterViewer_to_showBookViewer_onGoToBookViewer;
        chapterViewer.onGoToGameplay = transition_from_chapterViewer_to_initGameplay_onGoToGameplay;
        chapterViewer.onGoToChapterOverview = transition_from_chapterViewer_to_initializeChapterOverview_onGoToChapterOverview;
        chapterViewer.onGoToShop = transition_from_chapterViewer_to_initShopView_onGoToShop;
        chapterViewer.onGoToTokenChapters = transition_from_chapterViewer_to_initTokenChapters_onGoToTokenChapters;
        // initTokenChapters completes into tokenChapterScreen, whether shop or chapterViewer sent
        // it there.
        initTokenChapters.onComplete = transition_from_initTokenChapters_to_tokenChapterScreen_onComplete;
        initializeChapterOverview.onComplete = transition_from_initializeChapterOverview_to_chapterOverview_onComplete;
        // Trace of bookViewer.onGoToChapterOverview: initializeChapterOverview, then
        // chapterOverview, whose toNextView leads into backToChapterOverview and then
        // chapterViewer.
        chapterOverview.toNextView = transition_from_chapterOverview_to_backToChapterOverview_toNextView;
        bookViewer.onGoToShop = transition_from_bookViewer_to_initShopView_onGoToShop;
        bookViewer.onGoToChapterViewer = transition_from_bookViewer_to_initChapterViewer_onGoToChapterViewer;
        bookViewer.onGoToGameplay = transition_from_bookViewer_to_initGameplay_onGoToGameplay;
        bookViewer.onGoToChapterOverview = transition_from_bookViewer_to_initializeChapterOverview_onGoToChapterOverview;
        // With this binding, loginState and tutorialChooseBook each reach bookViewer through
        // initBookViewer and then showBookViewer.
        initBookViewer.onComplete = transition_from_initBookViewer_to_showBookViewer_onComplete;
    }
}
