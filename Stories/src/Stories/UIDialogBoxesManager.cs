/*
 * Turns story notifications from an event dispatcher into the matching on-screen box, messenger
 * view or chirrup view, and turns the player's clicks, swipes, choices and customization picks
 * back into notifications such as CONTINUE_STORY. Init must run first: it caches services from the
 * components provider, hooks each box's callbacks to handlers here, registers for notifications
 * and deactivates the boxes; RegisterBook then supplies the book and chapter data that name
 * lookups read. The box on screen is tracked in currentDialogBox with currentSpeaker, and most
 * show handlers hide the previous box before replacing it. Shown text is localized and has player,
 * custom and contextual currency names filled in. The class also answers price checks for choice
 * boxes against the wallet's diamonds.
 */
using UnityEngine;
using AppTemplateMaxi;
using GarraVel;
using GarraVel.Equations;
using System;
using System.Collections.Generic;
using BranoVex.Unity;
using AppTemplate;
using Event = GarraVel.Event;

namespace Stories
{

    /// <summary>
    /// Acts as the IPriceChecker for the choice boxes and the messenger options, which Init
    /// registers it with, so affordability is judged from the player's wallet here rather than
    /// inside each box.
    /// </summary>
    public class UIDialogBoxesManager : MonoBehaviour, IPriceChecker
    {

        /// <summary>
        /// Non-generic Serializable subclass, the usual way to let Unity serialize a generic
        /// dictionary in the inspector; keys are the animation names that box events carry in
        /// boxAnimation and boxExitAnimation.
        /// </summary>
        [Serializable]
        public class AnimationDictionary : SerializableDict<string, GameObject>
        {

        }

        /// <summary>
        /// Maps a mood to the haze color a box is tinted with; a mood with no entry turns hazing
        /// off when OnShowUIBox shows the box.
        /// </summary>
        [Serializable]
        public class ColorDictionary : SerializableDict<Mood, Color>
        {

        }

        /// <summary>
        /// Starting typing speed in characters per second; Init replaces it from the game config
        /// when both config and data synchronizer are present, and passes it to the boxes and later
        /// to the messenger and chirrup Init calls. OnAutoPlayChanged pushes new speeds to boxes
        /// without storing them here.
        /// </summary>
        public float textCharsPerSecond = 25;

        /// <summary>
        /// Source of every shared service that Init resolves with TryGet.
        /// </summary>
        public ComponentsProvider componentsProvider;
        // Box references
        public UIDialogBoxBase playerDialogBox;
        /// <summary>
        /// Used for THOUGHT boxes, both for the player and for speakers whose type is not narrator,
        /// NPC or player.
        /// </summary>
        public UIDialogBoxBase playerThougtBox;
        public UIDialogBoxBase npcDialogBox;
        /// <summary>
        /// NPC box used when the character position is FORCE_LEFT; it then reports the framed
        /// character as on the right.
        /// </summary>
        public UIDialogBoxBase npcDialogBoxLeft;
        public UIDialogBoxBase narratorDialogBox;
        public UIDialogBoxBase establishShotBox;
        /// <summary>
        /// Shared by BG_CHARACTER_DIALOGUE boxes of any speaker type and by NPCs placed at a middle
        /// position.
        /// </summary>
        public UIDialogBoxBase bgCharacterDialogBox;
        /// <summary>
        /// Default choice box; the narrator and establishing shot variants below are picked by box
        /// type when the options carry no item name.
        /// </summary>
        public UIOptionDialogBox optionDialogBox;
        public UIOptionDialogBox narratorOptionDialogBox;
        public UIOptionDialogBox establishShotOptionDialogBox;
        public UIIncommingCallDIalogBox incommingCallDialogBox;
        public UICustomizationBox customizationBox;
        public UIConfirmCustomizationBox confirmCustomizationBox;
        public UICustomizeNameBox customizeNameBox;
        public UITutorialDialogBox tutorialDialogBox;
        public UIItemCloseupBox itemCloseupBox;
        /// <summary>
        /// Chosen instead of the text choice boxes whenever the first option of an event names an
        /// item.
        /// </summary>
        public UIItemChooseDialogBox itemChoiceDialogBox;

        /// <summary>
        /// Switched on when a tutorial box is shown and off when the tutorial box asks to close.
        /// </summary>
        public GameObject tutorialOverlay;

        public UIMessanger messanger;

        public UIChirrup chirrup;

        /// <summary>
        /// Looked up for both the in-box animation and the exit animation of a box event.
        /// </summary>
        public AnimationDictionary boxAnimations;
        public ColorDictionary hazeColors;

        /// <summary>
        /// Fades the dialog UI in and out on HIDE_UI_TOGGLE, with the event's speed as both
        /// durations.
        /// </summary>
        public TweenCanvasGroupAlpha alphaTween;

        /// <summary>
        /// Resolves prefabs and bitmap characters by asset id for pictures, phones, callers and
        /// customization.
        /// </summary>
        protected GameplayLoadedAssetsProvider assetProvdider;

        protected GarraVel.IEventDispatcher eventDispatcher;
        protected GameConfig gameConfig;
        protected GameStateDataSynchronizer dataSynchronizer;
        protected GameConfigBookDefinition bookConfig;
        protected UIClickArea gameplayClickArea;
        protected PlayerWallet playerWallet;
        protected PremiumChoicesProvider premiumChoicesProvider;

        /// <summary>
        /// The one box this manager treats as on screen; click handling, option selection,
        /// bookmarks and box timers act on it, and null means no managed box is up (for example
        /// while only the messenger shows text).
        /// </summary>
        protected UIDialogBoxBase currentDialogBox;
        /// <summary>
        /// Paired with currentDialogBox to decide whether showing a box should replay its intro
        /// animation.
        /// </summary>
        protected ArticyCharacter currentSpeaker;
        protected ChapterGameStateData chapterData;
        protected StoriesTraverser traverser;
        protected ArticyBookData aBookData;
        protected UICharacterManager characterManager;
        protected UIRenderTextureManager renderTextureManager;
        protected CustomNameManager nameManager;
        protected HideUIManager hideUIManager;
        protected GameConfigCustomizationSlot customizationSlot;

        /// <summary>
        /// Set and cleared by ENABLE_FRAME_EFFECT and DISABLE_FRAME_EFFECT; the left flag feeds
        /// player and option boxes, the right flag feeds NPC boxes.
        /// </summary>
        protected bool isFrameModeLeft;
        protected bool isFrameModeRight;

        /// <summary>
        /// Mood request captured when a box is requested and dispatched only once the box reports
        /// it has finished showing, so the character mood change follows the box animation.
        /// </summary>
        protected Mood delayedMoodAnimation;
        protected ArticyCharacter delayedMoodCharacter;
        protected bool delayedMoodAngle;

        /// <summary>
        /// Checked first in OnDialogOptionSelected, where a true value drops the selection; the
        /// handlers reset it to false right before continuing the story.
        /// </summary>
        protected bool optionSelected;

        public UIDialogBoxBase CurrentDialogBox
        {
            get { return currentDialogBox; }
        }

        // Sets up local references and event callbacks
        public void Init(GameplayLoadedAssetsProvider assetProvdider)
        {

            // Kept for later prefab lookups; itemChoiceDialogBox also receives it below.
            this.assetProvdider = assetProvdider;

            // Services are cached once here. Most are used later without a null check (the
            // dispatcher, click area, traverser, render texture manager), while hideUIManager,
            // gameConfig and dataSynchronizer are checked before some uses.
            eventDispatcher = componentsProvider.components.TryGet<GarraVel.IEventDispatcher>();
            gameplayClickArea = componentsProvider.components.TryGet<UIClickArea>();
            gameConfig = componentsProvider.components.TryGet<GameConfig>();
            dataSynchronizer = componentsProvider.components.TryGet<GameStateDataSynchronizer>();
            playerWallet = componentsProvider.components.TryGet<PlayerWallet>();
            premiumChoicesProvider = componentsProvider.components.TryGet<PremiumChoicesProvider>();
            characterManager = componentsProvider.components.TryGet<UICharacterManager>();
            traverser = componentsProvider.components.TryGet<StoriesTraverser>();
            renderTextureManager = componentsProvider.components.TryGet<UIRenderTextureManager>();
            nameManager = componentsProvider.components.TryGet<CustomNameManager>();
            hideUIManager = componentsProvider.components.TryGet<HideUIManager>();

            // A tap on the gameplay area advances or skips; swipes page through customization
            // options. The swipe component is taken from the click area's own GameObject.
            gameplayClickArea.onClick += OnGameplayAreaClicked;
            UISwipeImage swipe = gameplayClickArea.GetComponent<UISwipeImage>();
            swipe.swipeLeft += OnSwipeLeft;
            swipe.swipeRight += OnSwipeRight;

            // All three text choice boxes feed one selection handler, one click handler that hides
            // the bookmark button, and one handler for options the player cannot pay for.
            optionDialogBox.onOptionSelected += OnDialogOptionSelected;
            optionDialogBox.onOptionClicked += OnOptionClicked;
            optionDialogBox.onUnaffordableOptionSelected += OnUnaffordableOptionSelected;

            narratorOptionDialogBox.onOptionSelected += OnDialogOptionSelected;
            narratorOptionDialogBox.onOptionClicked += OnOptionClicked;
            narratorOptionDialogBox.onUnaffordableOptionSelected += OnUnaffordableOptionSelected;

            establishShotOptionDialogBox.onOptionSelected += OnDialogOptionSelected;
            establishShotOptionDialogBox.onOptionClicked += OnOptionClicked;
            establishShotOptionDialogBox.onUnaffordableOptionSelected += OnUnaffordableOptionSelected;

            // The item choice box has no onOptionClicked hook, so clicking one of its options does
            // not hide the bookmark button here.
            itemChoiceDialogBox.onOptionSelected += OnDialogOptionSelected;
            itemChoiceDialogBox.onUnaffordableOptionSelected += OnUnaffordableOptionSelected;

            // Customization picks, unaffordable picks and previews each become a
            // UICustomizationEvent for the story flow to act on.
            customizationBox.onOptionSelected += OnCustomizationSelected;
            customizationBox.onUnaffordableOptionSelected += OnUnaffordableCustomizationSelected;
            customizationBox.onOptionPreview += OnOptionPreview;

            confirmCustomizationBox.onConfirmationResult += OnCustomizationConfirResult;

            customizeNameBox.onNameChosen += OnNameChosen;

            // Each of these handlers is removed again in Clean; registering twice without Clean
            // would run them twice per notification.
            eventDispatcher.Register(Notification.SHOW_UI_BOX, OnShowUIBox);
            eventDispatcher.Register(Notification.HIDE_CURRENT_BOX, OnHideCurrentBox);

            eventDispatcher.Register(Notification.UPDATE_BOX_TIME, OnUpdateBoxTime);

            eventDispatcher.Register(Notification.SHOW_INCOMMING_CALL, OnShowIncommingCall);
            eventDispatcher.Register(Notification.SHOW_CUSTOMIZATION, OnShowCustomization);
            eventDispatcher.Register(Notification.SHOW_CUSTOMIZATION_CONFIRMATION, OnShowCustomizationConfirmation);

            eventDispatcher.Register(Notification.ENABLE_FRAME_EFFECT, OnEnableFrameEffect);
            eventDispatcher.Register(Notification.DISABLE_FRAME_EFFECT, OnDisableFrameEffect);

            eventDispatcher.Register(Notification.SHOW_MESSANGER, OnShowMessanger);
            eventDispatcher.Register(Notification.HIDE_MESSANGER, OnHideMessanger);

            eventDispatcher.Register(Notification.SHOW_CHIRRUP, OnShowChirrup);
            eventDispatcher.Register(Notification.HIDE_CHIRRUP, OnHideChirrup);

            eventDispatcher.Register(Notification.SHOW_EMOJI, OnShowEmoji);

            eventDispatcher.Register(Notification.DIAMONDS_ADDED, OnDiamondChange);
            eventDispatcher.Register(Notification.DIAMONDS_SPENT, OnDiamondChange);
            eventDispatcher.Register(Notification.DIAMONDS_UPDATED, OnDiamondChange);

            eventDispatcher.Register(Notification.SHOW_ITEM, OnShowItem);

            eventDispatcher.Register(Notification.AUTOPLAY_LEVEL_CHANGED, OnAutoPlayChanged);
            eventDispatcher.Register(Notification.SHOW_BOOKMARK_BUTTON, OnShowBookmark);
            eventDispatcher.Register(Notification.BOOKMARK_PLACED, OnBookmarkPlaced);

            eventDispatcher.Register(Notification.HIDE_UI_TOGGLE, OnHideUIToggle);

            eventDispatcher.Register(Notification.DEFAULT_CHOICE_SELECTED, OnDefaultChoiceSelected);

            // Picks the starting speed: with autoplay on, the config's speed for the saved
            // autoplay level; otherwise the config's default speed. Without config or synchronizer
            // the serialized value stays.
            if (gameConfig != null && dataSynchronizer != null)
            {
                if (dataSynchronizer.data.autoPlayData.autoPlayEnabled)
                {
                    textCharsPerSecond = gameConfig.GetAutoPlaySpeed(dataSynchronizer.GetCurrentAutoPlaySpeed()).charactersPerSecond;
                }
                else
                {
                    textCharsPerSecond = gameConfig.GetDefaultAutoSpeed().charactersPerSecond;
                }
            }

            // Every box gets the same typing speed; the item choice box instead receives the asset
            // provider and this manager as its price checker.
            optionDialogBox.Init(textCharsPerSecond);
            narratorOptionDialogBox.Init(textCharsPerSecond);
            establishShotOptionDialogBox.Init(textCharsPerSecond);

            playerDialogBox.Init(textCharsPerSecond);
            playerThougtBox.Init(textCharsPerSecond);
            npcDialogBox.Init(textCharsPerSecond);
            npcDialogBoxLeft.Init(textCharsPerSecond);
            narratorDialogBox.Init(textCharsPerSecond);
            establishShotBox.Init(textCharsPerSecond);
            bgCharacterDialogBox.Init(textCharsPerSecond);
            incommingCallDialogBox.Init(textCharsPerSecond);
            customizationBox.Init(textCharsPerSecond);
            confirmCustomizationBox.Init(textCharsPerSecond);
            customizeNameBox.Init(textCharsPerSecond);
            tutorialDialogBox.Init(textCharsPerSecond);
            itemCloseupBox.Init(textCharsPerSecond);
            itemChoiceDialogBox.Init(assetProvdider, this);

            // OnBoxShown runs when a box finishes its show animation; it applies any delayed mood,
            // registers bookmark targets and dispatches UI_BOX_SHOWN.
            playerDialogBox.onShowComplete += OnBoxShown;
            playerThougtBox.onShowComplete += OnBoxShown;
            npcDialogBox.onShowComplete += OnBoxShown;
            npcDialogBoxLeft.onShowComplete += OnBoxShown;
            narratorDialogBox.onShowComplete += OnBoxShown;
            establishShotBox.onShowComplete += OnBoxShown;
            optionDialogBox.onShowComplete += OnBoxShown;
            establishShotOptionDialogBox.onShowComplete += OnBoxShown;
            narratorOptionDialogBox.onShowComplete += OnBoxShown;
            customizationBox.onShowComplete += OnBoxShown;
            confirmCustomizationBox.onShowComplete += OnBoxShown;
            bgCharacterDialogBox.onShowComplete += OnBoxShown;
            tutorialDialogBox.onShowComplete += OnBoxShown;
            // The tutorial box asks to close or to skip its animation through these, rather than
            // through the general click path.
            tutorialDialogBox.onCloseRequest += OnHideTutorialBox;
            tutorialDialogBox.onSkipRequest += OnSkipTutorialBox;
            itemCloseupBox.onShowComplete += OnBoxShown;
            itemChoiceDialogBox.onShowComplete += OnBoxShown;

            // Boxes start inactive; show calls later make them visible.
            playerDialogBox.gameObject.SetActive(false);
            playerThougtBox.gameObject.SetActive(false);
            npcDialogBox.gameObject.SetActive(false);
            narratorDialogBox.gameObject.SetActive(false);
            establishShotBox.gameObject.SetActive(false);
            optionDialogBox.gameObject.SetActive(false);
            narratorOptionDialogBox.gameObject.SetActive(false);
            establishShotOptionDialogBox.gameObject.SetActive(false);
            customizationBox.gameObject.SetActive(false);
            confirmCustomizationBox.gameObject.SetActive(false);
            customizeNameBox.gameObject.SetActive(false);
            bgCharacterDialogBox.gameObject.SetActive(false);
            npcDialogBoxLeft.gameObject.SetActive(false);
            tutorialDialogBox.gameObject.SetActive(false);
            itemCloseupBox.gameObject.SetActive(false);
            itemChoiceDialogBox.gameObject.SetActive(false);

            // Messenger show and hide completion is relayed as MESSANGER mode notifications, and
            // each shown message is reported as a shown box.
            messanger.onShowComplete += OnMessangerShown;
            messanger.onHideComplete += OnMessangerHidden;
            messanger.onMessageShown += OnMessangerMessageShown;
            // Starting a premium option animation in the messenger hides the bookmark button, like
            // clicking an option in the other choice boxes.
            messanger.options.onPremiumAnimationStarted += () => {
                eventDispatcher.Dispatch(new GameplayUIEvent(Notification.HIDE_BOOKMARK_BUTTON, string.Empty));
            };
            messanger.options.onOptionSelected += OnDialogOptionSelected;
            messanger.options.onUnaffordableOptionSelected += OnUnaffordableOptionSelected;
            // Messenger options check prices through CanAfford and GetTotalCurrency of this class.
            messanger.options.RegisterPriceChecker(this);
            messanger.gameObject.SetActive(false);

            chirrup.onShowComplete += OnChirrupShown;
            chirrup.onHideComplete += OnChirrupHidden;
            chirrup.onMessageShown += OnChirrupMessageShown;
            chirrup.gameObject.SetActive(false);

            // All boxes with premium options use the same hold time from the game config;
            // gameConfig is used here without a null check.
            optionDialogBox.premiumButtonPressTime = gameConfig.PREMIUM_CHOICE_HOLD_TIME;
            customizationBox.premiumButtonPressTime = gameConfig.PREMIUM_CHOICE_HOLD_TIME;
            messanger.options.premiumButtonPressTime = gameConfig.PREMIUM_CHOICE_HOLD_TIME;
            narratorOptionDialogBox.premiumButtonPressTime = gameConfig.PREMIUM_CHOICE_HOLD_TIME;
            establishShotOptionDialogBox.premiumButtonPressTime = gameConfig.PREMIUM_CHOICE_HOLD_TIME;
            itemChoiceDialogBox.premiumButtonPressTime = gameConfig.PREMIUM_CHOICE_HOLD_TIME;

            // The option boxes consult this manager for prices; itemChoiceDialogBox was given it
            // in its Init call.
            optionDialogBox.RegisterPriceChecker(this);
            narratorOptionDialogBox.RegisterPriceChecker(this);
            establishShotOptionDialogBox.RegisterPriceChecker(this);

            // These two hides continue the story once their animation is done, instead of the
            // click path doing so.
            itemCloseupBox.onHideComplete += OnitemCloseupHidden;
            itemChoiceDialogBox.onHideComplete += OnItemChoiceHidden;
        }

        /// <summary>
        /// Must be called before any text is shown: speaker names read chapterData and aBookData,
        /// and contextual currency substitution reads bookConfig (skipped while it is null).
        /// </summary>
        public void RegisterBook(GameConfigBookDefinition bookConfig, ChapterGameStateData chapterData, ArticyBookData aBookData)
        {
            this.bookConfig = bookConfig;
            this.chapterData = chapterData;
            this.aBookData = aBookData;
        }

        /// <summary>
        /// Pushes a new typing speed to the choice boxes, the plain dialog boxes and the
        /// customization box; the other boxes keep the speed they were given in Init.
        /// </summary>
        void SetTypeTextSpeed(float textCharsPerSecond)
        {
            optionDialogBox.SetCharactersPerSecond(textCharsPerSecond);
            narratorOptionDialogBox.SetCharactersPerSecond(textCharsPerSecond);
            establishShotOptionDialogBox.SetCharactersPerSecond(textCharsPerSecond);

            playerDialogBox.SetCharactersPerSecond(textCharsPerSecond);
            playerThougtBox.SetCharactersPerSecond(textCharsPerSecond);
            npcDialogBox.SetCharactersPerSecond(textCharsPerSecond);
            npcDialogBoxLeft.SetCharactersPerSecond(textCharsPerSecond);
            narratorDialogBox.SetCharactersPerSecond(textCharsPerSecond);
            establishShotBox.SetCharactersPerSecond(textCharsPerSecond);

            bgCharacterDialogBox.SetCharactersPerSecond(textCharsPerSecond);

            customizationBox.SetCharactersPerSecond(textCharsPerSecond);
        }

        /// <summary>
        /// Passes the chosen option on so the story flow can handle an option the wallet cannot
        /// cover.
        /// </summary>
        private void OnUnaffordableOptionSelected(BoxDialogOption obj)
        {
            eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CUSTOMZIATION_UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN, obj));
        }

        void OnOptionClicked()
        {
            eventDispatcher.Dispatch(new GameplayUIEvent(Notification.HIDE_BOOKMARK_BUTTON, string.Empty));
        }

        /// <summary>
        /// Acts only for instant bookmark requests; the messenger takes precedence over the current
        /// box, so at most one of them is updated.
        /// </summary>
        private void OnShowBookmark(GarraVel.Event obj)
        {
            GameplayUIEvent evt = obj as GameplayUIEvent;
            if (evt.instant)
            {
                if (messanger.isShown)
                {
                    messanger.SetBookmark(evt.instant, false);
                }
                else if (currentDialogBox != null)
                {
                    currentDialogBox.SetBookmark(evt.instant, false);
                }
            }
        }

        /// <summary>
        /// Unlike OnShowBookmark, both the messenger and the current box are marked when both are
        /// present.
        /// </summary>
        private void OnBookmarkPlaced(GarraVel.Event obj)
        {
            if (messanger.isShown)
            {
                messanger.SetBookmark(true, true);
            }
            if (currentDialogBox != null)
            {
                currentDialogBox.SetBookmark(true, true);
            }
        }

        /// <summary>
        /// Chooses the box for a story line or a set of choices, fills and shows it. Choices go to
        /// the messenger, item choice box or one of three option boxes; lines go to the messenger,
        /// chirrup, tutorial box or a box picked by speaker type, box type and position. Messenger
        /// and chirrup lines leave box null, so the current box is hidden and currentDialogBox
        /// becomes null.
        /// </summary>
        private void OnShowUIBox(Event e)
        {
            UIBoxEvent evt = (UIBoxEvent)e;

            // Stored for OnBoxShown, which dispatches the mood change once the box is visible.
            delayedMoodAnimation = evt.mood;
            delayedMoodCharacter = evt.speaker;
            delayedMoodAngle = evt.angleMood;

            UIDialogBoxBase box = null;

            // framedCharacterActive and framedCharacterOnTheRight drive the framed character view
            // on boxes that support it; isChild marks a chirrup picture preview, which turns the
            // frame off.
            bool framedCharacterActive = false;
            bool framedCharacterOnTheRight = false;
            bool isChild = false;

            // A non-empty option list means the event is a choice; option text is localized before
            // any box sees it.
            if (evt.dialogOptions.Count > 0)
            {
                // Choices default to framing the left character, shown on the right side of the
                // frame.
                framedCharacterActive = isFrameModeLeft;
                framedCharacterOnTheRight = true;

                foreach (BoxDialogOption option in evt.dialogOptions)
                {
                    option.localizedText = GetLocalizedText(option);
                }

                

                // Only the first option's itemName is checked, so the whole list is treated as
                // item or text choices from that one option.
                if (evt.boxType == BoxType.MESSANGER && messanger.isShown && string.IsNullOrEmpty(evt.dialogOptions[0].itemName))
                {
                    messanger.ShowOptionDialog(evt.dialogOptions, evt.isTimed, evt.isQuiz);
                    eventDispatcher.Dispatch(new GameplayUIEvent(Notification.REGISTER_BOOKMARK_DESTINATION, messanger.options.bookmarkContainer));
                }
                else
                {

                    // Narrator and establishing shot types get their own option boxes; every other
                    // type, including MESSANGER while the messenger is hidden, uses the default
                    // option box.
                    if (string.IsNullOrEmpty(evt.dialogOptions[0].itemName))
                    {
                        switch (evt.boxType)
                        {
                            case BoxType.NARRATOR:
                                box = narratorOptionDialogBox;
                                break;
                            case BoxType.ESTABLISHED_SHOT:
                                box = establishShotOptionDialogBox;
                                break;
                            default:
                                box = optionDialogBox;
                                break;
                        }

                        UIOptionDialogBox optionBox = box as UIOptionDialogBox;
                        optionBox.SetTimeMode(evt.isTimed);
                        // When the traverser has a contextual currency, its current integer value
                        // and icon are shown on the option box.
                        if (traverser.ContextualCurrency != null)
                        {
                            optionBox.SetContextualData(traverser.ContextualCurrency.GetIntValue(), traverser.ContextualCurrencyIcon);
                        }
                        optionBox.AddOptions(evt.dialogOptions);
                        optionBox.SetQuizMode(evt.isQuiz);

                        // Do not check chirrup for custom UIboxes - establishing shots or narrator boxes
                        if (box == optionDialogBox)
                        {
                            framedCharacterActive = framedCharacterActive || chirrup.isShown;

                            if (chirrup.isShown && !string.IsNullOrEmpty(evt.chirrupPicture))
                            {
                                // A missing prefab skips the preview and leaves isChild false.
                                GameObject prefab = assetProvdider.GetObject<GameObject>(evt.chirrupPicture);
                                if (prefab != null)
                                {
                                    // Setting isChild turns off the framed character below and
                                    // lets UpdatePosition treat a child speaker as unframed.
                                    isChild = true;
                                    chirrup.ShowPicturePreview(prefab,
                                        GetSpeakerName(evt.speaker),
                                        Zallezo.GetString(evt.speaker.chirrupUserNameLocKey, evt.speaker.defaultChirrupUserName),
                                        assetProvdider.GetObject<GameObject>(evt.speaker.phoneAssetID),
                                        Zallezo.GetString(evt.chirrupMsgLocKey, evt.chirrupMsgDefault));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Item choices never frame a character.
                        box = itemChoiceDialogBox;
                        itemChoiceDialogBox.AddOptions(evt.dialogOptions);
                        framedCharacterActive = false;
                    }

                    // New choices start with the bookmark hidden and not placed.
                    box.SetBookmark(false, false);
                }
            }
            else
            {

                // With the messenger on screen, lines go into its conversation; the player flag
                // reads evt.speaker.cType, so this path expects a speaker.
                if (evt.boxType == BoxType.MESSANGER && messanger.isShown)
                {
                    messanger.ShowDialog(evt.boxType, evt.speaker.cType == CharacterType.PLAYER, GetLocalizedText(evt));
                }
                else
                {

                    // Chirrup posts and replies go to the chirrup view only while it is on screen;
                    // otherwise they fall through to an ordinary box.
                    if ((evt.boxType == BoxType.CHIRRUP_POST || evt.boxType == BoxType.CHIRRUP_REPLY) && chirrup.isShown)
                    {

                        if (string.IsNullOrEmpty(evt.chirrupPicture))
                        {
                            // A null speaker gets no phone asset and the event's anonymous user
                            // name.
                            chirrup.ShowDialog(evt.boxType, evt.speaker, GetLocalizedText(evt), evt.speaker == null ? null : assetProvdider.GetObject<GameObject>(evt.speaker.phoneAssetID), evt.chirrupAnonymousUserName, GetSpeakerName(evt.speaker));
                        }
                        else
                        {
                            // With a picture, the displayed user name is the speaker's localized
                            // chirrup name, or the anonymous name when there is no speaker.
                            GameObject prefab = assetProvdider.GetObject<GameObject>(evt.chirrupPicture);
                            chirrup.ShowPictureDialog(evt.speaker, prefab, evt.speaker == null ? null : assetProvdider.GetObject<GameObject>(evt.speaker.phoneAssetID), evt.speaker == null ? evt.chirrupAnonymousUserName : Zallezo.GetString(evt.speaker.chirrupUserNameLocKey, evt.speaker.defaultChirrupUserName), GetSpeakerName(evt.speaker));
                        }

                    }
                    else
                    {

                        // The tutorial box also switches on the tutorial overlay; showHeader
                        // doubles as its premium flag.
                        if (evt.boxType == BoxType.TUTORIAL)
                        {
                            box = tutorialDialogBox;
                            tutorialDialogBox.SetPremium(evt.showHeader);
                            ShowTutorialOverlay(true);
                        }
                        else
                        {

                            // Timers only work on choice boxes; a timed line is logged and still
                            // shown without a timer.
                            if (evt.isTimed)
                            {
                                Debug.LogError("Timed Box detected for non option box! (" + evt.boxDefaultText + ") UI does not suppotr this!");
                            }

                            if (evt.speaker != null)
                            {
                                // Example: an NPC with position FORCE_LEFT and type not
                                // BG_CHARACTER_DIALOGUE gets npcDialogBoxLeft, frames when the
                                // right flag, messenger or chirrup is active, and reports the
                                // character on the right.
                                switch (evt.speaker.cType)
                                {

                                    case CharacterType.NARRATOR:
                                        box = evt.boxType == BoxType.ESTABLISHED_SHOT ? establishShotBox : narratorDialogBox;
                                        break;

                                    // Background NPC lines skip framing and keep the default
                                    // flags, so framedCharacterActive stays false.
                                    case CharacterType.NPC:
                                        if (evt.boxType != BoxType.BG_CHARACTER_DIALOGUE)
                                        {
                                            switch (evt.characterPosition)
                                            {
                                                case CharacterPosition.FORCE_LEFT:
                                                    box = npcDialogBoxLeft;
                                                    break;
                                                case CharacterPosition.MIDDLE_DEFAULT:
                                                case CharacterPosition.MIDDLE_FORCE_LEFT:
                                                    box = bgCharacterDialogBox;
                                                    break;
                                                case CharacterPosition.DEFAULT:
                                                default:
                                                    box = npcDialogBox;
                                                    break;
                                            }

                                            // NPC boxes frame when the right frame mode is on or a
                                            // phone-style view is open; the framed character sits
                                            // on the right only for the two forced-left positions.
                                            framedCharacterActive = isFrameModeRight || messanger.isShown || chirrup.isShown;
                                            framedCharacterOnTheRight = (evt.characterPosition == CharacterPosition.FORCE_LEFT) || (evt.characterPosition == CharacterPosition.MIDDLE_FORCE_LEFT);
                                        }
                                        else
                                        {
                                            box = bgCharacterDialogBox;
                                        }
                                        break;

                                    // Player lines frame when the left frame mode is on or a
                                    // phone-style view is open, always with the character on the
                                    // right.
                                    case CharacterType.PLAYER:
                                        switch (evt.boxType)
                                        {
                                            case BoxType.THOUGHT:
                                                box = playerThougtBox;
                                                break;
                                            case BoxType.BG_CHARACTER_DIALOGUE:
                                                box = bgCharacterDialogBox;
                                                break;
                                            default:
                                                box = playerDialogBox;
                                                break;
                                        }

                                        framedCharacterActive = isFrameModeLeft || messanger.isShown || chirrup.isShown;
                                        framedCharacterOnTheRight = true;
                                        break;

                                    // Other speaker types pick the box from the box type alone and
                                    // leave framing off.
                                    default:
                                        switch (evt.boxType)
                                        {
                                            case BoxType.THOUGHT:
                                                box = playerThougtBox;
                                                break;
                                            case BoxType.NARRATOR:
                                                box = narratorDialogBox;
                                                break;
                                            case BoxType.ESTABLISHED_SHOT:
                                                box = establishShotBox;
                                                break;
                                            case BoxType.BG_CHARACTER_DIALOGUE:
                                                box = bgCharacterDialogBox;
                                                break;
                                            default:
                                                box = playerDialogBox;
                                                break;
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // A line without a speaker is shown as narration.
                                box = narratorDialogBox;
                            }
                        }
                    }
                }
            }

            // The previous box is hidden only when a different box takes over; reusing the same
            // box keeps it on screen.
            if (currentDialogBox != null && currentDialogBox != box)
            {
                currentDialogBox.Hide();
            }

            if (box != null)
            {
                // Framing is suppressed whenever a chirrup picture preview is shown; the offset
                // comes from the render texture manager for the chosen side.
                if (box is IUIFrameBox)
                {
                    (box as IUIFrameBox).SetFramedCharacter(framedCharacterActive && !isChild, renderTextureManager.GetCharacterOffset(framedCharacterOnTheRight));
                }

                // Overlays on the phone views keep them behind the newly shown box.
                if (chirrup.isShown) chirrup.ShowOverlay();
                if (messanger.isShown) messanger.ShowOverlay();
            }

            // The intro animation plays when the box or the speaker changes. Example: two lines in
            // a row from the same NPC in npcDialogBox give false, so the text updates without
            // replaying the show animation.
            bool showUI = currentDialogBox != box || !(currentSpeaker == evt.speaker);

            currentDialogBox = box;
            currentSpeaker = evt.speaker;

            if (box != null)
            {
                // Child positioning applies only to a child speaker whose box is unframed or
                // showing a chirrup preview.
                box.UpdatePosition(currentSpeaker != null && currentSpeaker.isChild && (!framedCharacterActive || isChild));
                box.Show(showUI);

                // Known moods tint the box with their color; unknown moods clear the tint, using
                // the opposite animate flag.
                if (hazeColors.ContainsKey(evt.mood))
                {
                    box.SetHazingEffect(true, showUI, hazeColors[evt.mood]);
                }
                else
                {
                    box.SetHazingEffect(false, !showUI);
                }

                // Tutorial headers use the header key as both key and default; other boxes show
                // the anonymous name or the speaker's resolved name.
                if (evt.boxType == BoxType.TUTORIAL)
                {
                    box.SetSpeakerName(Zallezo.GetString(evt.tutorialHeaderLocaKey, evt.tutorialHeaderLocaKey));
                }
                else
                {
                    box.SetSpeakerName(evt.anonymousSpeaker ? GetAnonymousName() : GetSpeakerName(evt.speaker));
                }
                box.ShowHeader(evt.showHeader);

                // A simple box with a known animation name plays that animation instead of
                // receiving text.
                if (box is UISimpleDialogBox && !string.IsNullOrEmpty(evt.boxAnimation) && boxAnimations.ContainsKey(evt.boxAnimation))
                {
                    (box as UISimpleDialogBox).ShowAnimation(boxAnimations[evt.boxAnimation]);
                }
                else
                {
                    box.SetText(GetLocalizedText(evt));
                }

                // A null exit animation name is looked up as an empty key.
                if (box is IExitAnimationBox)
                {
                    (box as IExitAnimationBox).SetExitAnimation(boxAnimations.GetElement(evt.boxExitAnimation == null ? string.Empty : evt.boxExitAnimation));
                }

                // The callback is cleared before subscribing so reused boxes do not collect a
                // second OnTextAnimationComplete handler each time they are shown.
                if (box is UISimpleDialogBox)
                {
                    (box as UISimpleDialogBox).onTextAnimationComplete = null;
                    (box as UISimpleDialogBox).onTextAnimationComplete += OnTextAnimationComplete;
                }

                if (box is UIOptionDialogBox)
                {
                    (box as UIOptionDialogBox).onTextAnimationComplete = null;
                    (box as UIOptionDialogBox).onTextAnimationComplete += OnTextAnimationComplete;
                }

                if(box is UICustomizationBox)
                {
                    (box as UICustomizationBox).onTextAnimationComplete = null;
                    (box as UICustomizationBox).onTextAnimationComplete += OnTextAnimationComplete;
                }
            }
        }

        /// <summary>
        /// Tells autoplay that typing finished, passing the current box, which may be null when
        /// called from the messenger or chirrup.
        /// </summary>
        void OnTextAnimationComplete()
        {
            eventDispatcher.Dispatch(new AutoPlayEvent(Notification.AUTOPLAY_TEXT_COMPLETED, currentDialogBox));
        }

        /// <summary>
        /// Hides whatever box is current, even if it is the closeup box itself, then activates and
        /// fills the closeup; its hide completion continues the story.
        /// </summary>
        private void OnShowItem(Event evt)
        {
            UIBoxEvent UIEvt = (UIBoxEvent)evt;

            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
            }
            currentDialogBox = itemCloseupBox;
            currentDialogBox.gameObject.SetActive(true);
            itemCloseupBox.SetPicture(assetProvdider.GetObject<GameObject>(UIEvt.itemImage));
            itemCloseupBox.Show(true);
            itemCloseupBox.SetText(GetLocalizedText(UIEvt));
        }

        /// <summary>
        /// Emoji reactions only exist in the messenger; outside it the story simply continues.
        /// Inside it the current box is hidden and cleared, while the speaker is remembered for the
        /// next showUI comparison.
        /// </summary>
        private void OnShowEmoji(Event e)
        {
            UIBoxEvent evt = (UIBoxEvent)e;

            if (!messanger.isShown)
            {
                // Skip reaction if not in messanger mode.
                eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY));
            }
            else
            {
                messanger.ShowEmoji(evt.speaker, evt.emojiId);

                if (currentDialogBox != null)
                {
                    currentDialogBox.Hide();
                }
                currentDialogBox = null;
                currentSpeaker = evt.speaker;
            }
        }

        /// <summary>
        /// Localized name for speakers flagged anonymous, with a fixed fallback.
        /// </summary>
        string GetAnonymousName()
        {
            return Zallezo.GetString("ANONYMOUS_SPEAKER", "UNKNOWN");
        }

        /// <summary>
        /// Localizes the line through its key, falling back to the default text, then fills
        /// placeholders.
        /// </summary>
        string GetLocalizedText(UIBoxEvent evt)
        {
            return FillNames(Zallezo.GetString(evt.boxLocaKey, evt.boxDefaultText));
        }

        /// <summary>
        /// Same as the line version, for one choice option.
        /// </summary>
        string GetLocalizedText(BoxDialogOption option)
        {
            return FillNames(Zallezo.GetString(option.locaKey, option.text));
        }

        /// <summary>
        /// Replaces {0} with the player's name, each {key} from the custom name map with its value,
        /// then the contextual currency token. Example: "Hi {0}" becomes "Hi " followed by
        /// GetPlayerName().
        /// </summary>
        string FillNames(string text)
        {
            if (text == null) { return null; } // added stories sometimes have null strings for certain localization fields
            text = text.Replace("{0}", GetPlayerName());

            foreach (var item in nameManager.nameMap)
            {
                text = text.Replace("{" + item.Key + "}", item.Value);
            }
            // Done last so that names inserted earlier cannot hide a currency token from the
            // check.
            text = FillContextualCurrencyName(text);

            return text;
        }

        /// <summary>
        /// Replaces the token only when a book is registered and it defines a contextual currency;
        /// otherwise the token stays in the text.
        /// </summary>
        string FillContextualCurrencyName(string text)
        {
            if (bookConfig != null && bookConfig.HaveContextualCurrency() && text.Contains("{contextualCurrency}"))
            {
                text = text.Replace("{contextualCurrency}", bookConfig.contextualCurrency);
            }

            return text;
        }

        /// <summary>
        /// Needs RegisterBook to have supplied aBookData.
        /// </summary>
        string GetPlayerName()
        {
            return GetSpeakerName(aBookData.GetPlayerCharacter());
        }

        /// <summary>
        /// Resolves a display name in order: a stored custom name for the character's customization
        /// type, then the name of the fallback customization character (recursively), then the
        /// localized book-prefixed name key. Characters without customizeName go straight to the
        /// localized name, and a null character yields the fixed text UNSET.
        /// </summary>
        string GetSpeakerName(ArticyCharacter character)
        {
            if (character == null) { return "UNSET"; }
            if (character.customizeName)
            {
                if (character.customizationType != "NONE")
                {
                    // Looks up saved customization state for this character and type in the
                    // registered chapter data.
                    CustomizationGameStateData customization = chapterData.GetCustomization(character.characterId, character.customizationType);

                    // If we've set a customName, return that. Otherwise, revert to the defaultCustomizationType (see ArticyCharacter.fallbackCustomization)
                    if (customization != null && !string.IsNullOrEmpty(customization.customName))
                    {
                        return customization.customName;
                    }
                }

                if (character.fallbackCustomization != "NONE")
                {
                    // When no character exists for the fallback type, the current character's own
                    // localized name is used instead of recursing.
                    ArticyCharacter defaultChar = aBookData.GetCharacterByCustomizationType(character.characterId, character.fallbackCustomization);

                    if (defaultChar == null)
                    {
                        return Zallezo.GetString(character.bookPrefix + character.nameLocKey, character.characterDefaultName);
                    }

                    return GetSpeakerName(defaultChar);
                }
                else
                {
                    return Zallezo.GetString(character.bookPrefix + character.nameLocKey, character.characterDefaultName);
                }
            }
            else
            {
                return Zallezo.GetString(character.bookPrefix + character.nameLocKey, character.characterDefaultName);
            }
        }


        /// <summary>
        /// Hides any current box, then compares against the old box and speaker so a repeated call
        /// from the same speaker does not replay the intro; evt.speaker is dereferenced for the
        /// caller picture.
        /// </summary>
        private void OnShowIncommingCall(Event e)
        {
            UIBoxEvent evt = (UIBoxEvent)e;

            UIIncommingCallDIalogBox box = incommingCallDialogBox;

            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
            }

            bool showUI = currentDialogBox != box || !(currentSpeaker == evt.speaker);

            currentDialogBox = box;
            currentSpeaker = evt.speaker;

            box.Show(showUI);
            box.SetSpeakerName(GetSpeakerName(evt.speaker));
            box.SetCaller(assetProvdider.GetObject<GameObject>(evt.speaker.phoneAssetID));
        }

        /// <summary>
        /// The slot is remembered for preview events; the name slot opens the name entry box, every
        /// other slot opens the look picker.
        /// </summary>
        private void OnShowCustomization(Event e)
        {
            UICustomizationEvent evt = (UICustomizationEvent)e;
            customizationSlot = evt.customiaztionSlot;

            if (evt.customiaztionSlot == GameConfigCustomizationSlot.NAME)
            {
                CustomizeName(evt);
            }
            else
            {
                CustomizeLook(evt);
            }
        }

        /// <summary>
        /// Shows the name entry box with the event's text and a localized default name from the
        /// current book's customization data, or an empty default when no data exists.
        /// </summary>
        void CustomizeName(UICustomizationEvent evt)
        {
            UICustomizeNameBox box = customizeNameBox;

            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
            }

            // Reads the book from the data synchronizer's current book, not from the registered
            // bookConfig.
            GameConfigCustomizationTypeData customizationConfigData = gameConfig.GetBook(dataSynchronizer.currentBook.bookId).GetCustomizationData(evt.customizationCharacter.characterId, evt.customizationType);

            bool showUI = currentDialogBox != box;

            currentDialogBox = box;

            box.SetText(evt.text);
            customizeNameBox.SetDefaultName(customizationConfigData != null ? Zallezo.GetString(customizationConfigData.defaultNameKey, customizationConfigData.defaultNameKey) : string.Empty);
            box.Show(showUI);
        }

        /// <summary>
        /// Shows the look picker filled with the book's items for this character, slot and type. If
        /// the bitmap character or the items are missing it logs and reports an unsuccessful
        /// choice, leaving the already hidden box as current.
        /// </summary>
        void CustomizeLook(UICustomizationEvent evt)
        {
            UICustomizationBox box = customizationBox;

            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
            }

            UIBitmapCharacter fakeCharacter = assetProvdider.GetObject<UIBitmapCharacter>(evt.customizationCharacter.assetID);
            if (fakeCharacter == null)
            {
                Debug.LogError("UI Bitmap Character not found for character " + evt.customizationCharacter.id);
                eventDispatcher.Dispatch(new UICustomizationEvent(Notification.CUSTOMIZATION_ELEMENT_CHOSEN, false));
                return;
            }

            List<GameConfigCustomizationItem> customizations = bookConfig.GetItemsForSlot(evt.customizationCharacter.characterId, evt.customiaztionSlot, evt.customizationType);

            if (customizations.Count == 0)
            {
                Debug.LogError("No customization items found for " + fakeCharacter.name + " slot " + evt.customiaztionSlot);
                eventDispatcher.Dispatch(new UICustomizationEvent(Notification.CUSTOMIZATION_ELEMENT_CHOSEN, false));
                return;
            }

            bool showUI = currentDialogBox != box;

            currentDialogBox = box;
            // Providers are registered before the items are added so the box can price them while
            // building.
            box.RegisterProviders(this, premiumChoicesProvider);
            box.AddCustomizations(customizations);
            box.Show(showUI);
        }

        /// <summary>
        /// Only hides the previous box and shows the confirmation box; the answer arrives through
        /// OnCustomizationConfirResult.
        /// </summary>
        private void OnShowCustomizationConfirmation(Event e)
        {
            UICustomizationEvent evt = (UICustomizationEvent)e;

            UIConfirmCustomizationBox box = confirmCustomizationBox;

            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
            }

            bool showUI = currentDialogBox != box;

            currentDialogBox = box;

            box.Show(showUI);
        }

        /// <summary>
        /// Clears both the box and speaker, so the next shown box always plays its intro.
        /// </summary>
        private void OnHideCurrentBox(Event e)
        {
            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
                currentDialogBox = null;
                currentSpeaker = null;
            }
        }

        /// <summary>
        /// Only these three boxes refresh their currency display; the other choice boxes and
        /// messenger options are not told here.
        /// </summary>
        private void OnDiamondChange(GarraVel.Event obj)
        {
            optionDialogBox.UpdateCurrency();
            customizationBox.UpdateCurrency();
            itemChoiceDialogBox.UpdateCurrency();
        }

        /// <summary>
        /// Runs after any registered box finishes showing. A pending mood is dispatched only when
        /// the current box supports framing, and choice boxes register their bookmark container as
        /// the bookmark target.
        /// </summary>
        protected void OnBoxShown(UIDialogBoxBase box)
        {

            // The delayed mood values persist until the next OnShowUIBox, so later shows of
            // framing boxes dispatch the same mood again.
            if (delayedMoodAnimation != Mood.UNDEFINED && delayedMoodCharacter != null)
            {
                IUIFrameBox frameBox = currentDialogBox as IUIFrameBox;

                if (frameBox != null)
                {
                    eventDispatcher.Dispatch(new CharacterEvent(Notification.SET_CHARACTER_MOOD, delayedMoodCharacter, delayedMoodAnimation, delayedMoodAngle));
                }
            }

            if (box is UIOptionDialogBox)
            {
                eventDispatcher.Dispatch(new GameplayUIEvent(Notification.REGISTER_BOOKMARK_DESTINATION, (box as UIOptionDialogBox).bookmarkContainer));
            }
            else if (box is UIItemChooseDialogBox)
            {
                eventDispatcher.Dispatch(new GameplayUIEvent(Notification.REGISTER_BOOKMARK_DESTINATION, (box as UIItemChooseDialogBox).bookmarkContainer));
            }

            // Sent for every shown box, choice or not.
            eventDispatcher.Dispatch(new UIBoxEvent(Notification.UI_BOX_SHOWN));
        }

        /// <summary>
        /// A messenger message counts as both a shown box and a finished text animation, since the
        /// messenger reports them together.
        /// </summary>
        void OnMessangerMessageShown()
        {
            eventDispatcher.Dispatch(new UIBoxEvent(Notification.UI_BOX_SHOWN));

            OnTextAnimationComplete();
        }

        /// <summary>
        /// A tap does one thing, in priority order: skip the current box's animation, advance from
        /// an auto-closable box, then the same two steps for the messenger and then the chirrup.
        /// Nothing happens while the UI is hidden. Choice and customization boxes are not
        /// auto-closable, so taps only skip their animations.
        /// </summary>
        protected void OnGameplayAreaClicked()
        {

            if (hideUIManager != null && hideUIManager.isUIHidden)
            {
                return;
            }

            if (currentDialogBox != null)
            {
                if (currentDialogBox.IsAnimating())
                {
                    // The click lock is claimed before acting; its rules live in the click area.
                    gameplayClickArea.CheckAndClaimLock();
                    currentDialogBox.SkipAnimations();
                }
                else if (IsBoxAutoclosable(currentDialogBox))
                {
                    gameplayClickArea.CheckAndClaimLock();

                    // Leaving the tutorial box while the messenger is open removes the messenger
                    // overlay first.
                    if (currentDialogBox == tutorialDialogBox && messanger.isShown)
                    {
                        messanger.HideOverlay();
                    }

                    // With an exit animation, the story continues only after it finishes; the
                    // callback is replaced, not added, so earlier taps do not queue extra
                    // continues.
                    if (currentDialogBox != null && currentDialogBox is IExitAnimationBox)
                    {
                        (currentDialogBox as IExitAnimationBox).onExitAnimationComplete = () =>
                        {
                            eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY, null, true));
                        };
                        (currentDialogBox as IExitAnimationBox).PlayExitAnimation();
                    }
                    else
                    {
                        eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY, null, true));
                    }
                }
            }
            else if (messanger.IsAnimating())
            {
                // The phone-style views are only consulted when no managed box is current.
                gameplayClickArea.CheckAndClaimLock();
                messanger.SkipAnimation();
            }
            else if (messanger.isShown && messanger.IsBoxAutoclosable())
            {
                gameplayClickArea.CheckAndClaimLock();
                eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY, null, true));
            }
            else if (chirrup.IsAnimating())
            {
                gameplayClickArea.CheckAndClaimLock();
                chirrup.SkipAnimation();
            }
            else if (chirrup.isShown && chirrup.IsBoxAutoclosable())
            {
                gameplayClickArea.CheckAndClaimLock();
                // Skips the chirrup box animation before continuing so the next post does not
                // overlap it.
                chirrup.SkipBoxAnimation();
                eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY, null, true));
            }
        }

        /// <summary>
        /// Swipe right maps to the left arrow, matching a carousel that follows the finger; only
        /// while the customization box is current and active.
        /// </summary>
        void OnSwipeRight()
        {
            if (currentDialogBox == customizationBox && customizationBox.gameObject.activeInHierarchy)
            {
                customizationBox.OnArrowLeftClicked();
            }
        }

        void OnSwipeLeft()
        {
            if (currentDialogBox == customizationBox && customizationBox.gameObject.activeInHierarchy)
            {
                customizationBox.OnArrowRightClicked();
            }
        }

        /// <summary>
        /// Plain text line boxes and the incoming call box close on tap; choice, customization,
        /// tutorial and item boxes need their own input.
        /// </summary>
        protected bool IsBoxAutoclosable(UIDialogBoxBase box)
        {
            if (box == playerDialogBox) return true;
            if (box == playerThougtBox) return true;
            if (box == npcDialogBox) return true;
            if (box == npcDialogBoxLeft) return true;
            if (box == narratorDialogBox) return true;
            if (box == establishShotBox) return true;
            if (box == incommingCallDialogBox) return true;
            if (box == bgCharacterDialogBox) return true;

            return false;
        }

        /// <summary>
        /// Forwards the typed name as the chosen customization element.
        /// </summary>
        protected void OnNameChosen(string customizedName)
        {
            eventDispatcher.Dispatch(new UICustomizationEvent(Notification.CUSTOMIZATION_ELEMENT_CHOSEN, customizedName));
        }

        /// <summary>
        /// Confirm and cancel are only sent while a box is current; otherwise the answer is
        /// dropped.
        /// </summary>
        protected void OnCustomizationConfirResult(bool result)
        {
            if (currentDialogBox != null)
            {
                if (result)
                {
                    eventDispatcher.Dispatch(new UICustomizationEvent(Notification.CONFIRM_CUSTOMZIATION, true));
                }
                else
                {
                    eventDispatcher.Dispatch(new UICustomizationEvent(Notification.CANCEL_CUSTOMZIATION, false));
                }
            }
        }

        /// <summary>
        /// Handles a pick from any choice box. A pick during a box animation only skips the
        /// animation (except item choices). Boxes with exit animations continue after the
        /// animation, the item choice box hides and continues from its hide callback, and the rest
        /// continue at once with the option.
        /// </summary>
        protected void OnDialogOptionSelected(BoxDialogOption option)
        {
            if (optionSelected) return;

            // A chirrup picture preview is closed on any pick.
            if (chirrup.isShown && chirrup.isPictureShown) chirrup.HidePicturePreview();

            if (currentDialogBox != null && currentDialogBox.IsAnimating() && !(currentDialogBox is UIItemChooseDialogBox))
            {
                currentDialogBox.SkipAnimations();
            }
            else if (currentDialogBox != null && currentDialogBox is IExitAnimationBox)
            {
                (currentDialogBox as IExitAnimationBox).onExitAnimationComplete = () =>
                {
                    optionSelected = false;
                    eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY, option, true));
                };
                (currentDialogBox as IExitAnimationBox).PlayExitAnimation();
            }
            else if (currentDialogBox == itemChoiceDialogBox)
            {
                currentDialogBox.Hide();
            }
            else
            {
                optionSelected = false;
                eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY, option, true));
            }
        }

        /// <summary>
        /// Ignored when no box is current.
        /// </summary>
        protected void OnCustomizationSelected(GameConfigCustomizationItem item)
        {
            if (currentDialogBox != null)
            {
                eventDispatcher.Dispatch(new UICustomizationEvent(Notification.CUSTOMIZATION_ELEMENT_CHOSEN, item, true));
            }
        }

        private void OnUnaffordableCustomizationSelected(GameConfigCustomizationItem item)
        {
            eventDispatcher.Dispatch(new UICustomizationEvent(Notification.UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN, item));
        }

        /// <summary>
        /// Uses the slot stored by the last OnShowCustomization so the preview targets the right
        /// slot.
        /// </summary>
        private void OnOptionPreview(GameConfigCustomizationItem item)
        {
            eventDispatcher.Dispatch(new UICustomizationEvent(Notification.UPDATE_CUSTOMIZATION_PREVIEW, item, customizationSlot));
        }

        /// <summary>
        /// Lets the story flow choose an option, for example when a timer runs out; ignored unless
        /// the current box is a text choice box.
        /// </summary>
        public void OnDefaultChoiceSelected(GarraVel.Event e)
        {
            UIOptionDialogBox optionBox = currentDialogBox as UIOptionDialogBox;
            StoryFlowEvent evt = e as StoryFlowEvent;
            
            if (optionBox != null)
            {
                optionBox.SelectDefaultOption(evt.dialogOptionSelected);
            }
        }

        /// <summary>
        /// Updates the timer bar of the current text choice box with the percentage and seconds
        /// left; ignored for other boxes.
        /// </summary>
        private void OnUpdateBoxTime(GarraVel.Event e)
        {
            UIOptionDialogBox optionBox = currentDialogBox as UIOptionDialogBox;
            UIBoxEvent evt = e as UIBoxEvent;

            if (optionBox != null)
            {
                optionBox.SetOptionTime(evt.percentageTime, evt.timeLeft);
            }
        }

        /// <summary>
        /// Each flag is cleared only when the event names its side; the new state applies to boxes
        /// shown afterwards.
        /// </summary>
        private void OnDisableFrameEffect(Event obj)
        {
            FramedCharacterEffectEvent evt = obj as FramedCharacterEffectEvent;

            if (evt.affectLeftCharacter)
            {
                isFrameModeLeft = false;
            }
            if (evt.affectRightCharacter)
            {
                isFrameModeRight = false;
            }
        }

        /// <summary>
        /// Mirror of OnDisableFrameEffect.
        /// </summary>
        private void OnEnableFrameEffect(Event obj)
        {
            FramedCharacterEffectEvent evt = obj as FramedCharacterEffectEvent;

            if (evt.affectLeftCharacter)
            {
                isFrameModeLeft = true;
            }
            if (evt.affectRightCharacter)
            {
                isFrameModeRight = true;
            }
        }

        private void OnHideMessanger(Event obj)
        {
            messanger.Hide();
        }

        /// <summary>
        /// The messenger is activated and initialised before its show call, with the contact's name
        /// and phone prefab and the stored typing speed, then the current box is hidden.
        /// </summary>
        private void OnShowMessanger(Event obj)
        {
            MessangerModeEvent evt = obj as MessangerModeEvent;

            messanger.gameObject.SetActive(true);
            messanger.Init(evt.character, GetSpeakerName(evt.character), evt.character == null ? null : assetProvdider.GetObject<GameObject>(evt.character.phoneAssetID), textCharsPerSecond);
            messanger.Show();
            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
            }
        }

        private void OnHideChirrup(Event obj)
        {
            chirrup.Hide();
        }

        /// <summary>
        /// Like the messenger, but also passes the Followers story variable; a missing variable is
        /// logged and passed on as null.
        /// </summary>
        private void OnShowChirrup(Event obj)
        {
            ChirrupModeEvent evt = obj as ChirrupModeEvent;

            IVariable followersCount = traverser.GetVariable("Followers");
            if (followersCount == null)
            {
                Debug.LogError("Followers variable not found in book data!");
            }

            chirrup.gameObject.SetActive(true);
            chirrup.Init(evt.character, GetSpeakerName(evt.character), evt.character == null ? null : assetProvdider.GetObject<GameObject>(evt.character.phoneAssetID), followersCount, textCharsPerSecond);
            chirrup.Show();
            // Cleared first so repeated shows leave exactly one OnTextAnimationComplete
            // subscriber; this drops the OnChirrupMessageShown handler attached in Init.
            chirrup.onMessageShown = null;
            chirrup.onMessageShown += OnTextAnimationComplete;

            if (currentDialogBox != null)
            {
                currentDialogBox.Hide();
            }
        }

        /// <summary>
        /// Deactivates only after the hide animation so it can play, then reports completion.
        /// </summary>
        private void OnMessangerHidden()
        {
            messanger.gameObject.SetActive(false);

            eventDispatcher.Dispatch(new MessangerModeEvent(Notification.HIDE_MESSANGER_COMPLETE, null));
        }

        private void OnMessangerShown()
        {
            eventDispatcher.Dispatch(new MessangerModeEvent(Notification.SHOW_MESSANGER_COMPLETE, null));
        }

        private void OnChirrupMessageShown()
        {
            eventDispatcher.Dispatch(new UIBoxEvent(Notification.UI_BOX_SHOWN));
        }

        private void OnChirrupHidden()
        {
            chirrup.gameObject.SetActive(false);

            eventDispatcher.Dispatch(new ChirrupModeEvent(Notification.HIDE_CHIRRUP_COMPLETE, null));
        }

        private void OnChirrupShown()
        {
            eventDispatcher.Dispatch(new ChirrupModeEvent(Notification.SHOW_CHIRRUP_COMPLETE, null));
        }

        /// <summary>
        /// The closeup hide animation ends with the story continuing, using a bare notification
        /// without an option.
        /// </summary>
        private void OnitemCloseupHidden()
        {
            itemCloseupBox.gameObject.SetActive(false);

            eventDispatcher.Dispatch(Notification.CONTINUE_STORY);
        }

        /// <summary>
        /// Continues with the option the item box reports, after its hide animation.
        /// </summary>
        void OnItemChoiceHidden(BoxDialogOption option)
        {
            itemChoiceDialogBox.gameObject.SetActive(false);
            
            eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY, option, true));
        }

        /// <summary>
        /// With autoplay on, the event's level is used directly as characters per second; with it
        /// off, the config default speed is used.
        /// </summary>
        private void OnAutoPlayChanged(Event obj)
        {
            AutoPlayEvent evt = obj as AutoPlayEvent;

            if (evt.autoPlayEnabled)
            {
                SetTypeTextSpeed(evt.autoPlayLevel);
            }
            else
            {
                SetTypeTextSpeed(gameConfig.GetDefaultAutoSpeed().charactersPerSecond);
            }
        }

        /// <summary>
        /// hideUIEnabled runs the tween's in direction and otherwise its out direction; a tween
        /// running the other way is fast-forwarded first so the new one starts from its end state.
        /// </summary>
        private void OnHideUIToggle(Event obj)
        {
            HideUIEvent evt = obj as HideUIEvent;

            alphaTween.inDuration = evt.hideSpeed;
            alphaTween.outDuration = evt.hideSpeed;

            if (evt.hideUIEnabled)
            {
                if (alphaTween.isPlaying && alphaTween.currentState == TweenBase.TweenState.OUT)
                {
                    alphaTween.FastForwardOut(false);
                }
                alphaTween.StartIn();
            }
            else
            {
                if (alphaTween.isPlaying && alphaTween.currentState == TweenBase.TweenState.IN)
                {
                    alphaTween.FastForwardIn(false);
                }
                alphaTween.StartOut();
            }
        }

        /// <summary>
        /// Removes the dispatcher registrations, the click handler and the tutorial close and skip
        /// handlers made in Init.
        /// </summary>
        public void Clean()
        {
            eventDispatcher.Unregister(Notification.SHOW_UI_BOX, OnShowUIBox);
            eventDispatcher.Unregister(Notification.HIDE_CURRENT_BOX, OnHideCurrentBox);
            eventDispatcher.Unregister(Notification.UPDATE_BOX_TIME, OnUpdateBoxTime);

            eventDispatcher.Unregister(Notification.SHOW_INCOMMING_CALL, OnShowIncommingCall);
            eventDispatcher.Unregister(Notification.SHOW_CUSTOMIZATION, OnShowCustomization);
            eventDispatcher.Unregister(Notification.SHOW_CUSTOMIZATION_CONFIRMATION, OnShowCustomizationConfirmation);

            eventDispatcher.Unregister(Notification.ENABLE_FRAME_EFFECT, OnEnableFrameEffect);
            eventDispatcher.Unregister(Notification.DISABLE_FRAME_EFFECT, OnDisableFrameEffect);
            eventDispatcher.Unregister(Notification.SHOW_MESSANGER, OnShowMessanger);
            eventDispatcher.Unregister(Notification.HIDE_MESSANGER, OnHideMessanger);

            eventDispatcher.Unregister(Notification.SHOW_EMOJI, OnShowEmoji);

            eventDispatcher.Unregister(Notification.SHOW_CHIRRUP, OnShowChirrup);
            eventDispatcher.Unregister(Notification.HIDE_CHIRRUP, OnHideChirrup);

            eventDispatcher.Unregister(Notification.DIAMONDS_ADDED, OnDiamondChange);
            eventDispatcher.Unregister(Notification.DIAMONDS_SPENT, OnDiamondChange);
            eventDispatcher.Unregister(Notification.DIAMONDS_UPDATED, OnDiamondChange);
            
            eventDispatcher.Unregister(Notification.SHOW_ITEM, OnShowItem);

            eventDispatcher.Unregister(Notification.AUTOPLAY_LEVEL_CHANGED, OnAutoPlayChanged);

            eventDispatcher.Unregister(Notification.SHOW_BOOKMARK_BUTTON, OnShowBookmark);
            eventDispatcher.Unregister(Notification.BOOKMARK_PLACED, OnBookmarkPlaced);

            eventDispatcher.Unregister(Notification.HIDE_UI_TOGGLE, OnHideUIToggle);

            eventDispatcher.Unregister(Notification.DEFAULT_CHOICE_SELECTED, OnDefaultChoiceSelected);

            gameplayClickArea.onClick -= OnGameplayAreaClicked;

            if (tutorialDialogBox != null)
            {
                tutorialDialogBox.onCloseRequest -= OnHideTutorialBox;
                tutorialDialogBox.onSkipRequest -= OnSkipTutorialBox;
            }
        }

        /// <summary>
        /// Example: with 10 diamonds a price of 10 is affordable and 11 is not.
        /// </summary>
        public bool CanAfford(int price)
        {
            return price <= playerWallet.diamonds;
        }

        public int GetTotalCurrency()
        {
            return playerWallet.diamonds;
        }

        /// <summary>
        /// Drops references to book data and the traverser when Unity destroys the object.
        /// </summary>
        void OnDestroy()
        {
            aBookData = null;
            traverser = null;
        }

        /// <summary>
        /// Ignored while the UI is hidden; otherwise removes the overlay and, if the messenger is
        /// open, its overlay, then continues the story.
        /// </summary>
        void OnHideTutorialBox()
        {

            if (hideUIManager != null && hideUIManager.isUIHidden)
            {
                return;
            }

            ShowTutorialOverlay(false);

            if (currentDialogBox == tutorialDialogBox && messanger.isShown)
            {
                messanger.HideOverlay();
            }

            eventDispatcher.Dispatch(new StoryFlowEvent(Notification.CONTINUE_STORY));
        }

        /// <summary>
        /// Skips only when the tutorial box is the current box.
        /// </summary>
        void OnSkipTutorialBox()
        {
            if (currentDialogBox == tutorialDialogBox)
            {
                currentDialogBox.SkipAnimations();
            }
        }

        void ShowTutorialOverlay(bool value)
        {
            tutorialOverlay.SetActive(value);
        }
    }

}
