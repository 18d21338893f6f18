/*
 * Turns each story node the base traverser enters into a queue of UI commands and runs them one at
 * a time. The commands cover backgrounds, character moves, text boxes with choices, tutorials,
 * sounds and customization screens. OnNodeEntered fills uiActions and starts it with ProcessQueue,
 * and each finished command calls OnCommandComplete, which starts the next one. When the queue is
 * empty, flow moves on through the branch SetNextBranch recorded, a timed default choice, or a
 * plain Continue. Premium purchases, customization results, token rewards and tracking events come
 * from command callbacks and OnNodeExit. RestoreGameState reuses the same queue to rebuild a saved
 * scene, and Clean undoes the subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using System;
using GarraVel.Equations;
using GarraVel.SFX;
using Stories;
using GarraVel;
using Selrinex.Base.Tracking;

namespace Stories
{

    public class StoriesTraverser : ArticyTraverser
    {
        #region Events
        /// <summary>
        /// Raised from OnNodeEntered after a node that allows saving, except while on the initial
        /// node.
        /// </summary>
        public System.Action onGameStateUpdated;
        /// <summary>
        /// Raised once the queue built by RestoreGameState has fully run, or at once when that
        /// restore queued nothing.
        /// </summary>
        public System.Action onGameStateRestored;
        /// <summary>
        /// Raised from OnNodeExit when the node being left is a checkpoint.
        /// </summary>
        public System.Action onCheckpointReached;
        /// <summary>
        /// Raised by SaveCustomization with character id, customization type, slot and chosen item,
        /// only for non-name slots that produced an item.
        /// </summary>
        public System.Action<string, string, GameConfigCustomizationSlot, GameConfigCustomizationItem> onCustomizationUpdated;
        /// <summary>
        /// Raised by SaveCustomization with character id, customization type and the entered name,
        /// only for the name slot and a non-empty name.
        /// </summary>
        public System.Action<string, string, string> onCustomizationNameUpdated;
        /// <summary>
        /// Raised for each character-token reward on exit, with the reward name and a location
        /// string built from previousAction.
        /// </summary>
        public System.Action<string, string> onTokensClaimed;
        /// <summary>
        /// Raised with the current node's technical name whenever a finished command reports that
        /// it is tracked as a screen.
        /// </summary>
        public System.Action<string> onScreenClosed;
        #endregion Events

        #region Variables        
        /// <summary>
        /// Backing field for allowBookmarks; OnNodeEntered reads it directly when deciding whether
        /// a text box offers a bookmark.
        /// </summary>
        private bool _allowBookmarks;

        /// <summary>
        /// Source of every service this class resolves in Awake, Init, InitializePremiumProvider
        /// and the tracking methods.
        /// </summary>
        public AppTemplateMaxi.ComponentsProvider provider;

        protected GarraVel.IEventDispatcher eventDispatcher;
        /// <summary>
        /// Branch the player picked, set by SetNextBranch. It is reset on every node entry and on
        /// restore. While it is null, OnCommandComplete falls back to a timed default option or
        /// Continue.
        /// </summary>
        protected ArticyFlowBranch nextBranch = null;
        /// <summary>
        /// Choice time copied from the text box by SetNextBranch and passed to tracking as the
        /// remaining time.
        /// </summary>
        protected float timedChoice;
        /// <summary>
        /// Output pin action string of the last chosen option. Location and tracking strings are
        /// parsed from it by splitting on '=' and then '.'.
        /// </summary>
        protected string previousAction = string.Empty;
        /// <summary>
        /// Set when a chosen option matched no branch. The next node that allows saving then marks
        /// the synchronizer dirty and clears the flag.
        /// </summary>
        protected bool flushNextNode = false;
        /// <summary>
        /// Commands waiting to run for the current node; ProcessQueue takes them from the front, so
        /// insertion order is play order.
        /// </summary>
        protected List<StoriesUICommand> uiActions = new List<StoriesUICommand>();
        /// <summary>
        /// The command currently executing; CleanCurrentCommand cleans it before another command or
        /// node takes over.
        /// </summary>
        protected StoriesUICommand currentCommand = null;
        /// <summary>
        /// Token anchor remembered from the last text box choice; OnNodeExit sends it with
        /// TOKEN_CLAIMED events.
        /// </summary>
        protected RectTransform cachedTokenAnchor;
        protected PremiumChoicesProvider premiumChoiceProvider;
        protected GameStateDataSynchronizer dataSynchronizer;
        protected PlayerInventory playerInventory;
        protected PopupFactory popupFactory;
        protected PopupManager popupManager;
        protected GameConfig gameConfig;
        /// <summary>
        /// True from RestoreGameState until its queue drains, so OnCommandComplete reports the
        /// restore instead of advancing the story.
        /// </summary>
        protected bool isGameStateRestoring = false;
        /// <summary>
        /// Set on node exit by ProcessTokenTutorial and consumed on the next node entry, so the
        /// token tutorial appears after the reward.
        /// </summary>
        protected bool showTokenTutorialOnNextNode = false;
        /// <summary>
        /// Cleared while messenger or chirrup mode is on, which keeps the bookmark tutorial from
        /// being queued in those modes.
        /// </summary>
        protected bool allowBookmarkTutorial = true;

        public string PreviousAction { get { return previousAction; } }

        protected ArticyVariable contextualCurrency = null;
        public ArticyVariable ContextualCurrency { get { return contextualCurrency; } }
        protected Sprite contextualCurrencyIcon = null;
        public Sprite ContextualCurrencyIcon { get { return contextualCurrencyIcon; } }
        /// <summary>
        /// Baseline for computing how much the contextual currency changed at each update.
        /// </summary>
        protected int contextualCurrencyPreviousValue = 0;
        /// <summary>
        /// Sent with the first update event after Init, then cleared; Init sets it again for a new
        /// book.
        /// </summary>
        protected bool contextualCurrencyFirstInitialization = true;

        #endregion Variables

        /// <summary>
        /// Setting false dispatches DISABLE_BOOKMARKS; setting true only stores the value. The
        /// setter needs eventDispatcher, which Awake assigns.
        /// </summary>
        public bool allowBookmarks
        {
            get { return _allowBookmarks; }
            set
            {
                _allowBookmarks = value;
                if (!_allowBookmarks)
                {
                    eventDispatcher.Dispatch("DISABLE_BOOKMARKS");
                }
            }
        }

        #region Event Handling
        /// <summary>
        /// Cleans the running command and drops the reference, so a later completion of it is not
        /// mistaken for the current one.
        /// </summary>
        protected void CleanCurrentCommand()
        {
            if(currentCommand != null)
            {
                currentCommand.Clean();
                currentCommand = null;
            }
        }
        #endregion Event Handling

        #region Overrides
        /// <summary>
        /// Resolves services with TryGet, so any of these fields can be null when the provider
        /// lacks that component. ProcessTutorial and ProcessTokenTutorial check dataSynchronizer
        /// for null before use.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            eventDispatcher = provider.components.TryGet<GarraVel.IEventDispatcher>();
            dataSynchronizer = provider.components.TryGet<GameStateDataSynchronizer>();
            playerInventory = provider.components.TryGet<PlayerInventory>();
            popupFactory = provider.components.TryGet<GarraVel.PopupFactory>();
            popupManager = provider.components.TryGet<GarraVel.PopupManager>();
        }

        /// <summary>
        /// After base initialization, fetches the game config and copies its timed-choice duration
        /// into the static ShowTextBoxUICommand.TIMED_CHOICE_TIME, which every text box shares. The
        /// first-initialization flag is reset so the next currency update is marked as first.
        /// </summary>
        public override void Init(string bookJSON)
        {
            base.Init(bookJSON);
            gameConfig = provider.components.TryGet<GameConfig>();
            contextualCurrencyFirstInitialization = true;
            if (gameConfig != null)
            {
                ShowTextBoxUICommand.TIMED_CHOICE_TIME = gameConfig.TIMED_CHOICE_TIME;
            }
        }

        /// <summary>
        /// Kept apart from Awake. It has to run before a node with premium options is entered,
        /// because OnNodeEntered and the purchase handlers call premiumChoiceProvider.
        /// </summary>
        public void InitializePremiumProvider()
        {
            premiumChoiceProvider = provider.components.TryGet<PremiumChoicesProvider>();
        }

        /// <summary>
        /// Returns true for choice option nodes and when nothing was queued. Returns false when a
        /// command started, in which case the flow later resumes from OnCommandComplete. Commands
        /// added straight to uiActions play first in section order, then the multi command, then
        /// any zoom-outs.
        /// </summary>
        public override bool OnNodeEntered(ArticyFlowObject node, List<ArticyFlowBranch> exits, bool enteredFromSubnode)
        {
            // Clears state left from the previous node so no stale command or choice carries over.
            uiActions.Clear();
            nextBranch = null;
            CleanCurrentCommand();
            // Collects commands that run together as one queue entry; it is appended after all
            // sections, so it plays after the separately queued entrances and exits.
            StoriesUIMultiCommand multiCommand = new StoriesUIMultiCommand();
            // Zoom-out commands are held here and queued after the multi command, so a zoomed
            // speaker zooms back out only after the text box finishes.
            List<StoriesUICommand> animationHide = new List<StoriesUICommand>();
            // Only nodes that set this flag trigger onGameStateUpdated at the end of the method.
            bool saveAllowed = false;

            #region Choice
            // Choice options show no UI of their own; they appear as options inside the preceding
            // dialog's text box.
            if (node is IArticyChoiceOption)
            {
                return true;
            }
            #endregion Choice

            #region Token Tutorial
            // Queued before anything else of this node, so the token tutorial is shown ahead of
            // the node's own content.
            if(showTokenTutorialOnNextNode)
            {
                ShowTutorialBoxUICommand tokenGainedTutorial = new ShowTutorialBoxUICommand(LocalizationKeys.TUTORIAL_TOKENS_MESSAGE.ToString(), LocalizationKeys.TUTORIAL_TOKENS_HEADER.ToString(), false, eventDispatcher);
                // The this == null check uses Unity's overloaded equality to skip the callback if
                // this component has been destroyed meanwhile.
                tokenGainedTutorial.onComplete += (StoriesUICommand command) => {
                    if (this == null)
                    {
                        return;
                    }
                    dataSynchronizer.data.tutorialData.tokenGained = true;
                    dataSynchronizer.SetDirty();
                };
                uiActions.Add(tokenGainedTutorial);
                showTokenTutorialOnNextNode = false;
            }
            #endregion Token Tutorial

            #region Background
            // Background changes are skipped when the node is re-entered from a subnode.
            if (node is IArticyBackgroundChange && !enteredFromSubnode)
            {
                IArticyBackgroundChange backgroundChangeNode = node as IArticyBackgroundChange;
                ChangeBackgroundUICommand bgChange = new ChangeBackgroundUICommand(
                    backgroundChangeNode.GetBackgroundId(),
                    backgroundChangeNode.GetBackgroundPart(),
                    backgroundChangeNode.IsMainBackground(),
                    backgroundChangeNode.GetTransitionType(),
                    backgroundChangeNode.GetBackgroundEffect(),
                    backgroundChangeNode.GetBackgroundEffectValue(),
                    backgroundChangeNode.IsPanAnimation(),
                    backgroundChangeNode.GetPanPart(),
                    backgroundChangeNode.GetAnimationTime(),
                    backgroundChangeNode.GetMusic(),
                    eventDispatcher);
                uiActions.Add(bgChange);
                saveAllowed = true;
            }
            #endregion Background

            #region Character Movement
            if (node is ICharacterAnimation)
            {
                ICharacterAnimation characterAnim = node as ICharacterAnimation;
                // ProcessCharacterMovement adds its commands straight to uiActions, ahead of the
                // multi command.
                ProcessCharacterMovement(characterAnim, node);
                saveAllowed = true;
            }
            #endregion Character Movement

            #region Incomming Call
            // Incoming call, messenger toggle, chirrup toggle and emoji all go into the multi
            // command, so they run together with the text box.
            if (node is ArticyIncommingCall)
            {
                ArticyIncommingCall incommingCall = node as ArticyIncommingCall;
                ArticyCharacter speaker = bookData.GetCharacter(incommingCall.speakerId);
                ShowIncommingCallUICommand incommingCallCommand = new ShowIncommingCallUICommand(speaker, eventDispatcher);
                saveAllowed = true;
                multiCommand.AddCommand(incommingCallCommand);
            }
            #endregion Incomming Call

            #region Messanger Toggle
            if (node is ArticyMessangerToggle)
            {
                ArticyMessangerToggle messangerToggle = node as ArticyMessangerToggle;
                ArticyCharacter toggleSpeaker = bookData.GetCharacter(messangerToggle.speakerId);
                ToggleMessangerUICommand messangerToggleCommand = new ToggleMessangerUICommand(messangerToggle.isMessangerOn, toggleSpeaker, eventDispatcher);
                saveAllowed = true;
                multiCommand.AddCommand(messangerToggleCommand);
                // Frame effect switches with messenger mode on both sides at once.
                UpdateCharacterFrameEffect c = new UpdateCharacterFrameEffect(messangerToggle.isMessangerOn, true, true, eventDispatcher);
                multiCommand.AddCommand(c);
                // The bookmark tutorial is suppressed while the messenger is on.
                allowBookmarkTutorial = !messangerToggle.isMessangerOn;
            }
            #endregion Messanger Toggle

            #region Chirrup Toggle
            if (node is ArticyChirrupToggle)
            {
                ArticyChirrupToggle chirrupToggle = node as ArticyChirrupToggle;
                ArticyCharacter toggleSpeaker = bookData.GetCharacter(chirrupToggle.speakerId);
                ToggleChirrupUICommand chirrupToggleCommand = new ToggleChirrupUICommand(chirrupToggle.isChirrupOn, toggleSpeaker, eventDispatcher);
                saveAllowed = true;
                multiCommand.AddCommand(chirrupToggleCommand);
                UpdateCharacterFrameEffect c = new UpdateCharacterFrameEffect(chirrupToggle.isChirrupOn, true, true, eventDispatcher);
                multiCommand.AddCommand(c);
                // Same rule as the messenger: no bookmark tutorial while chirrup mode is on.
                allowBookmarkTutorial = !chirrupToggle.isChirrupOn;
            }
            #endregion Chirrup Toggle

            #region Emoji configuration
            if (node is ArticyEmoji)
            {
                ArticyEmoji emojiNode = node as ArticyEmoji;
                ArticyCharacter emojiParticipant = bookData.GetCharacter(emojiNode.speakerId);
                ShowEmojiUICommand showEmojiCommand = new ShowEmojiUICommand(emojiNode.emojiId, emojiParticipant, emojiNode.autoContinue, eventDispatcher);
                saveAllowed = true;
                multiCommand.AddCommand(showEmojiCommand);
            }
            #endregion Emoji configuration

            #region Speaker Commands
            if (node is ArticySimpleDialog)
            {
                ArticySimpleDialog dialog = node as ArticySimpleDialog;
                ArticyCharacter speaker = bookData.GetCharacter(dialog.speakerId);
                // A bookmark is offered only if bookmarks are allowed and the book's saved
                // bookmark is not already on this node. For example, when bookmark.currentNode
                // equals node.id, b is false.
                bool b = _allowBookmarks && (dataSynchronizer.currentBook.bookmark == null || dataSynchronizer.currentBook.bookmark.currentNode != node.id);
                ShowTextBoxUICommand textBoxUICommand = new ShowTextBoxUICommand(speaker,
                                                                                    dialog.mood,
                                                                                    dialog.angleMood,
                                                                                    dialog.anonymousSpeaker,
                                                                                    dialog.boxType,
                                                                                    dialog.textLocKey,
                                                                                    dialog.text,
                                                                                    dialog.boxAnimation,
                                                                                    dialog.boxExitAnimation,
                                                                                    dialog.timedChoice,
                                                                                    dialog.quizChoice,
                                                                                    dialog.characterPosition,
                                                                                    dialog.autoContinue,
                                                                                    dialog.chirrupAnonymousName,
                                                                                    dialog.chirrupPictureName,
                                                                                    dialog.chirrupPictureMessageLocKey,
                                                                                    dialog.chirrupPictureMessage,
                                                                                    b,
                                                                                    playerInventory.bookmarks,
                                                                                    dialog.showHeader,
                                                                                    eventDispatcher);
                bool hasValidChoice = false;
                bool hasPremium = false;

                // The first option fixes choiceType, and later options of a different type are
                // logged and skipped. With dialog, dialog, item, the item option is dropped. An
                // option type of ITEM switches the node to the item layout below.
                ArticyChoiceOptionType choiceType = ArticyChoiceOptionType.UNKNWON;
                foreach (ArticyFlowBranch branch in exits)
                {
                    #region Choice Options
                    if (branch.nextNode is IArticyChoiceOption)
                    {
                        IArticyChoiceOption option = branch.nextNode as IArticyChoiceOption;
                        int premiumChoicePrice = 0;
                        bool premiumChoice = false;
                        bool timedDefaultChoice = option.IsTimeDefaultChoice();
                        if (choiceType == ArticyChoiceOptionType.UNKNWON)
                        {
                            choiceType = option.type;
                        }
                        else
                        {
                            if (choiceType != option.type)
                            {
                                Debug.LogError("Different choice types found for node " + node.technicalName);
                                continue;
                            }
                        }

                        // A premium option is marked premium even when the provider reports it
                        // invalid; then its price stays 0. That 0 price makes
                        // OnPremiumChoiceSelected accept it without a purchase.
                        if (!String.IsNullOrEmpty(option.GetPremiumPurchaseName()))
                        {
                            if (premiumChoiceProvider.IsPremiumChoiceValid(option.GetPremiumPurchaseName()))
                            {
                                premiumChoicePrice = premiumChoiceProvider.GetPremiumChoicePrice(option.GetPremiumPurchaseName());
                            }
                            premiumChoice = true;
                            hasPremium = true;
                            textBoxUICommand.onPremiumChoiceSelected = OnPremiumChoiceSelected;
                        }

                        if (option is ArticyDialogOption)
                        {
                            ArticyDialogOption dialogOption = option as ArticyDialogOption;
                            // The option's first output pin must exist; its action string is
                            // attached to the option.
                            ArticyOutputPin flowPin = branch.nextNode.outputPins[0];
                            textBoxUICommand.AddDialogOption(dialogOption.text,
                        dialogOption.textLocKey,
                        dialogOption.id,
                        dialogOption.GetPremiumPurchaseName(),
                        premiumChoicePrice,
                        premiumChoice,
                        option.GetContextualCurrency(),
                        flowPin.actions,
                        timedDefaultChoice);
                        }
                        else if (option is ArticyItemOption)
                        {
                            ArticyItemOption itemOption = option as ArticyItemOption;
                            ArticyOutputPin flowPin = branch.nextNode.outputPins[0];
                            textBoxUICommand.AddDialogOption(
                        itemOption.item,
                        itemOption.id,
                        itemOption.GetPremiumPurchaseName(),
                        premiumChoicePrice,
                        premiumChoice,
                        flowPin.actions,
                        timedDefaultChoice);
                        }
                        else
                        {
                            // Unknown option types are skipped without setting hasValidChoice.
                            Debug.LogError("Unknown choice implementation detected for node " + branch.nextNode.technicalName);
                            continue;
                        }

                        hasValidChoice = true;
                    }
                    #endregion Choice Options
                }

                // Non-item choices put the text box inside the multi command; item choices queue
                // it directly between hiding and showing all characters.
                if (choiceType != ArticyChoiceOptionType.ITEM)
                {
                    #region Texbox
                    if (speaker != null)
                    {
                        #region Characters Move
                        // Only NPC and PLAYER speakers are moved. Background-character dialogue
                        // spreads characters out instead of entering the speaker.
                        if (speaker.cType == CharacterType.NPC || speaker.cType == CharacterType.PLAYER)
                        {
                            if (dialog.boxType != BoxType.BG_CHARACTER_DIALOGUE)
                            {
                                uiActions.Add(new MoveCharacterUICommand(speaker, dialog.mood, dialog.angleMood, MovementType.ENTER, dialog.characterPosition, false, eventDispatcher));

                                if (dialog.zoomCharacter)
                                {
                                    uiActions.Add(new MoveCharacterUICommand(speaker, dialog.mood, dialog.angleMood, MovementType.ZOOM_IN, CharacterPosition.DEFAULT, false, eventDispatcher));
                                    animationHide.Add(new MoveCharacterUICommand(speaker, dialog.mood, dialog.angleMood, MovementType.ZOOM_OUT, CharacterPosition.DEFAULT, false, eventDispatcher));
                                }
                            }
                            else
                            {
                                uiActions.Add(new SpreadOutCharactersUICommand(eventDispatcher));
                            }
                        }
                        #endregion Characters Move
                    }

                    #region Exiting characters (optional)
                    // Everyone exits for DEFAULT boxes. For established shots they also exit when
                    // there is no speaker id or the speaker is the narrator, unless keepCharacters
                    // is set. An empty speakerId short-circuits before speaker.cType is read.
                    if (dialog.boxType == BoxType.DEFAULT ||
                        (dialog.boxType == BoxType.ESTABLISHED_SHOT && (string.IsNullOrEmpty(dialog.speakerId)
                            || speaker.cType == CharacterType.NARRATOR) && !dialog.keepCharacters))
                    {
                        this.uiActions.Add(new ExitAllCharactersUICommand(eventDispatcher));
                    }
                    #endregion Exiting characters (optional)

                    multiCommand.AddCommand(textBoxUICommand);

                    // Tutorials go into uiActions now, before the multi command is appended, so
                    // they show before the text box. SetNextBranch records the chosen branch and
                    // CacheTokenAnchor stores the anchor for rewards on exit.
                    if (hasValidChoice)
                    {
                        ProcessTutorial(dialog, hasPremium);
                        textBoxUICommand.onChoiceSelected += SetNextBranch;
                        textBoxUICommand.onChoiceSelected += CacheTokenAnchor;
                    }
                    #endregion Texbox
                }
                else
                {
                    #region Items
                    // Characters are hidden around the item picker and shown again after it.
                    uiActions.Add(new HideAllCharactersCommand(eventDispatcher));
                    if (hasValidChoice)
                    {
                        ProcessTutorial(dialog, hasPremium);
                        textBoxUICommand.onChoiceSelected += SetNextBranch;
                        textBoxUICommand.onChoiceSelected += CacheTokenAnchor;
                    }
                    uiActions.Add(textBoxUICommand);
                    uiActions.Add(new ShowAllCharactersCommand(eventDispatcher));
                    #endregion Items
                }
                saveAllowed = true;
            }
            #endregion Speaker Commands

            #region Wait Node
            if (node is ArticyWait)
            {
                // The wait runs inside the multi command alongside any other simultaneous
                // commands.
                multiCommand.AddCommand(new WaitUICommand((node as ArticyWait).waitTime, eventDispatcher));
            }
            #endregion Wait Node

            #region Character Customization Dialog
            if (node is ArticyCharacterCustomization)
            {
                ArticyCharacterCustomization customizationDialog = node as ArticyCharacterCustomization;
                // The character is looked up by id together with the customization type, matching
                // how customization state is stored.
                ArticyCharacter customizationCharacter = bookData.GetCharacterByCustomizationType(customizationDialog.characterId, customizationDialog.customizationType);
                GameConfigCustomizationSlot configSlot = GetCustomizationSlot(customizationDialog);
                ShowCustomizationCommand customiziationCommand = new ShowCustomizationCommand(customizationCharacter, customizationDialog.customizationType, configSlot, customizationDialog.text, eventDispatcher);
                // SaveCustomization handles the finished screen; premium items go through
                // OnPremiumCustomizationSelected first.
                customiziationCommand.onComplete += SaveCustomization;
                customiziationCommand.onPremiumChoiceSelected = OnPremiumCustomizationSelected;
                saveAllowed = true;
                multiCommand.AddCommand(customiziationCommand);
            }
            #endregion Character Customization Dialog

            #region Confirm Name Customization
            if (node is ArticyConfirmCustomization)
            {
                ArticyConfirmCustomization confirmCustomisazation = node as ArticyConfirmCustomization;
                ShowConfirmCustomizationCommand confirmCustomisazationCommand = new ShowConfirmCustomizationCommand(bookData.GetCharacterByCustomizationType(confirmCustomisazation.characterId, confirmCustomisazation.customizationType), eventDispatcher);
                // ParseCustomizationConfirmation writes the confirmation result into a story
                // variable once the screen closes.
                confirmCustomisazationCommand.onComplete += ParseCustomizationConfirmation;
                saveAllowed = true;
                multiCommand.AddCommand(confirmCustomisazationCommand);
            }
            #endregion Confirm Name Customization

            #region Framed Characters Toggle
            if (node is ArticyFramedCharactersToggle)
            {
                ArticyFramedCharactersToggle toggle = node as ArticyFramedCharactersToggle;
                // Unlike the messenger toggles, this command queues directly and chooses sides
                // from the node.
                UpdateCharacterFrameEffect c = new UpdateCharacterFrameEffect(toggle.effectOn, toggle.affectLeftCharacter, toggle.affectRightCharacter, eventDispatcher);
                uiActions.Add(c);
            }
            #endregion Framed Characters Toggle

            #region Multi Dialog Toggle
            if (node is ArticyMultiDialogToggle)
            {
                ArticyMultiDialogToggle toggle = node as ArticyMultiDialogToggle;
                UpdateMultiDialogMode c = 
                                        new UpdateMultiDialogMode(toggle.effectOn, eventDispatcher);
                uiActions.Add(c);
            }
            #endregion Multi Dialog Toggle

            #region Change Music
            if (node is ArticyChangeMusic)
            {
                ArticyChangeMusic musicNode = node as ArticyChangeMusic;
                MusicChangeUICommand c = new MusicChangeUICommand(musicNode.GetMusic(), eventDispatcher);
                uiActions.Add(c);
            }
            #endregion Change Music

            #region Play Sound
            // A play-sound node with an empty list queues nothing.
            if (node is IArticyPlaySoundNode && (node as IArticyPlaySoundNode).GetSounds().Count > 0)
            {
                PlaySoundCommand c = new PlaySoundCommand((node as IArticyPlaySoundNode).GetSounds(), eventDispatcher);
                multiCommand.AddCommand(c);
            }
            #endregion Play Sound

            #region Stop Sound
            if (node is ArticyStopSound)
            {
                ArticyStopSound stopSoundNode = node as ArticyStopSound;
                StopSoundCommand c = new StopSoundCommand(stopSoundNode.sound, eventDispatcher);
                uiActions.Add(c);
            }
            #endregion Stop Sound

            #region ItemCloseup
            if (node is ArticyItemCloseup)
            {
                ArticyItemCloseup itemCloseup = node as ArticyItemCloseup;
                if (itemCloseup.hideCharacters)
                {
                    this.uiActions.Add(new HideAllCharactersCommand(eventDispatcher));
                }
                this.uiActions.Add(new ShowItemCloseupCommand(itemCloseup.itemName, itemCloseup.textLocKey, itemCloseup.textFallback, eventDispatcher));
                if (itemCloseup.restoreCharacters)
                {
                    this.uiActions.Add(new ShowAllCharactersCommand(eventDispatcher));
                }
                saveAllowed = true;
            }
            #endregion itemCloseup

            // The multi command is appended only when it reports itself valid.
            if (multiCommand.IsValid())
            {
                this.uiActions.Add(multiCommand);
            }

            foreach (StoriesUICommand command in animationHide)
            {
                if (command.IsValid())
                {
                    this.uiActions.Add(command);
                }
            }

            // Saving is skipped on the initial node. A pending flushNextNode marks the
            // synchronizer dirty after the listener runs.
            if (saveAllowed)
            {
                if (onGameStateUpdated != null && currentNode.id != initialNodeId)
                {
                    onGameStateUpdated();
                    if (flushNextNode)
                    {
                        dataSynchronizer.SetDirty();
                        flushNextNode = false;
                    }
                }
            }

            // Starts the first command. An empty queue makes ProcessQueue return false, so this
            // returns true.
            return !ProcessQueue();
        }
        #endregion Overrides

        #region Tutorial Events
        /// <summary>
        /// Queues each first-time tutorial for a choice node. A tutorial's flag is set and
        /// persisted only when that tutorial completes, so until then it is queued again on every
        /// qualifying node.
        /// </summary>
        private void ProcessTutorial(ArticySimpleDialog node, bool hasPremium)
        {
            if (dataSynchronizer == null)
            {
                return;
            }

            #region Regular Choice
            if (!dataSynchronizer.data.tutorialData.regularChoice)
            {
                ShowTutorialBoxUICommand regularChoiceTutorial = new ShowTutorialBoxUICommand(LocalizationKeys.TUTORIAL_REGULAR_CHOICE_MESSAGE.ToString(), LocalizationKeys.TUTORIAL_REGULAR_CHOICE_HEADER.ToString(), false, eventDispatcher);
                regularChoiceTutorial.onComplete += (StoriesUICommand command) => {
                    if (this == null)
                    {
                        return;
                    }
                    dataSynchronizer.data.tutorialData.regularChoice = true;
                    dataSynchronizer.SetDirty();
                };
                uiActions.Add(regularChoiceTutorial);
            }

            #endregion Regular Choice

            #region Premium Choice
            // Premium gift popup; fetches DeepLinkingManager and PlayerWallet with Get rather than
            // TryGet.
            if (!dataSynchronizer.data.tutorialData.premiumChoice && hasPremium)
            {
                ShowDiamondsGiftCommand regularChoiceTutorial = new ShowDiamondsGiftCommand(gameConfig.TUTORIAL_GIFT_DEEPLINK, popupFactory, popupManager, eventDispatcher, provider.components.Get<DeepLinkingManager>(), provider.components.Get<PlayerWallet>());
                regularChoiceTutorial.onComplete += (StoriesUICommand command) =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    dataSynchronizer.data.tutorialData.premiumChoice = true;
                    dataSynchronizer.SetDirty();
                };
                uiActions.Add(regularChoiceTutorial);
            }
            #endregion Premium Choice

            #region Timed Choice
            if (!dataSynchronizer.data.tutorialData.timedChoice && node.timedChoice)
            {
                ShowTutorialBoxUICommand timedChoiceTutorial = new ShowTutorialBoxUICommand(LocalizationKeys.TUTORIAL_TIMED_CHOICE_MESSAGE.ToString(), LocalizationKeys.TUTORIAL_TIMED_CHOICE_HEADER.ToString(), false, eventDispatcher);
                timedChoiceTutorial.onComplete += (StoriesUICommand command) => {
                    if (this == null)
                    {
                        return;
                    }
                    dataSynchronizer.data.tutorialData.timedChoice = true;
                    dataSynchronizer.SetDirty();
                };
                uiActions.Add(timedChoiceTutorial);
            }
            #endregion Timed Choice

            #region Quiz Choice
            if (!dataSynchronizer.data.tutorialData.quizChoice && node.quizChoice)
            {
                ShowTutorialBoxUICommand quizChoiceTutorial = new ShowTutorialBoxUICommand(LocalizationKeys.TUTORIAL_QUIZ_CHOICE_MESSAGE.ToString(), LocalizationKeys.TUTORIAL_QUIZ_CHOICE_HEADER.ToString(), false, eventDispatcher);
                quizChoiceTutorial.onComplete += (StoriesUICommand command) => {
                    if (this == null)
                    {
                        return;
                    }
                    dataSynchronizer.data.tutorialData.quizChoice = true;
                    dataSynchronizer.SetDirty();
                };
                uiActions.Add(quizChoiceTutorial);
            }
            #endregion Quiz Choice

            #region Bookmark
            // The bookmark tutorial needs a prior regular-choice tutorial, then takes two steps.
            // Trace: choice 1 queues the regular tutorial, but regularChoice is still false, so
            // nothing else happens. Choice 2 only sets bookMarkDelay. Choice 3 queues the bookmark
            // tutorial. Premium, timed and quiz nodes never count.
            if (dataSynchronizer.data.tutorialData.regularChoice && !dataSynchronizer.data.tutorialData.bookmark && !hasPremium && !node.timedChoice && !node.quizChoice && allowBookmarkTutorial)
            {
                if (dataSynchronizer.data.tutorialData.bookMarkDelay)
                {
                    ShowTutorialBoxUICommand bookMarkTutorial = new ShowTutorialBoxUICommand(LocalizationKeys.TUTORIAL_BOOKMARK_MESSAGE.ToString(), LocalizationKeys.TUTORIAL_BOOKMARK_HEADER.ToString(), false, eventDispatcher);
                    bookMarkTutorial.onComplete += (StoriesUICommand command) => {
                        if (this == null)
                        {
                            return;
                        }
                        dataSynchronizer.data.tutorialData.bookmark = true;
                        dataSynchronizer.SetDirty();
                    };
                    uiActions.Add(bookMarkTutorial);
                }
                else
                {
                    // Only the in-memory flag changes here; it is written out the next time the
                    // synchronizer is marked dirty.
                    dataSynchronizer.data.tutorialData.bookMarkDelay = true;
                }
            }
            #endregion Bookmark
        }
        #endregion Tutorial Events

        #region Contextual Currency Events
        /// <summary>
        /// Stores the variable and icon, takes the current value as the baseline and subscribes to
        /// changes. It then shows the currency UI and listens for the count animation finishing;
        /// Clean reverses the subscription and registration.
        /// </summary>
        public void InitializeContextualCurrency(IVariable articyVariable, Sprite iconSprite)
        {
            contextualCurrency = articyVariable as ArticyVariable;
            contextualCurrencyIcon = iconSprite;
            contextualCurrencyPreviousValue = contextualCurrency.GetIntValue();
            if (contextualCurrency != null)
            {
                contextualCurrency.onValueChanged += OnContextualVariableChange;
            }
            eventDispatcher.Dispatch(new GameplayUIEvent("SHOW_CONTEXTUAL_CURRENCY_UI", contextualCurrency.name, contextualCurrency.GetIntValue(), iconSprite, false, false));
            eventDispatcher.Register("CONTEXTUAL_CURRENCY_COUNT_COMPLETE", OnContextualVariableAnimationComplete);
        }

        /// <summary>
        /// Sends the change since the last update, then moves the baseline. Example: baseline 10
        /// and new value 13 gives delta 3 and new baseline 13. The first-initialization flag is
        /// sent true only once after Init.
        /// </summary>
        private void OnContextualVariableChange()
        {
            int changeDelta = contextualCurrency.GetIntValue() - contextualCurrencyPreviousValue;
            eventDispatcher.Dispatch(new GameplayUIEvent("UPDATE_CONTEXTUAL_CURRENCY_UI", contextualCurrencyFirstInitialization, changeDelta, contextualCurrency.GetIntValue(), false, false));
            contextualCurrencyFirstInitialization = false;
            contextualCurrencyPreviousValue = contextualCurrency.GetIntValue();
        }

        /// <summary>
        /// The first time the count animation completes, the contextual currency popup is shown and
        /// the flag is persisted, so it appears only once per save.
        /// </summary>
        private void OnContextualVariableAnimationComplete(GarraVel.Event e)
        {
            if (dataSynchronizer.data != null && !dataSynchronizer.data.tutorialData.contextualCurrencyScreen)
            {
                dataSynchronizer.data.tutorialData.contextualCurrencyScreen = true;
                dataSynchronizer.SetDirty();
                ContextualCurrencyPopup popup = popupFactory.Create(StoriesPopups.ContextualCurrencyPopup.ToString()) as ContextualCurrencyPopup;
                popup.Init(provider.components, contextualCurrency.name, contextualCurrencyIcon);
                popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
            }
        }
        #endregion Contextual Currency Events

        /// <summary>
        /// Only marks the token tutorial for the next node entry; nothing is shown during exit.
        /// </summary>
        private void ProcessTokenTutorial()
        {
            if (dataSynchronizer == null)
            {
                return;
            }

            if (!dataSynchronizer.data.tutorialData.tokenGained)
            {
                showTokenTutorialOnNextNode = true;
            }
        }

        /// <summary>
        /// Picks one slot in fixed priority: clothes, hair, head, then name, else NONE. A node with
        /// both clothes and hair set yields CLOTHES.
        /// </summary>
        private GameConfigCustomizationSlot GetCustomizationSlot(ArticyCharacterCustomization dialog)
        {
            if (dialog.customizeClothes)
            {
                return GameConfigCustomizationSlot.CLOTHES;
            }
            else if (dialog.customizeHair)
            {
                return GameConfigCustomizationSlot.HAIR;
            }
            else if (dialog.customizeHead)
            {
                return GameConfigCustomizationSlot.HEAD;
            }
            else if (dialog.customizeName)
            {
                return GameConfigCustomizationSlot.NAME;
            }
            return GameConfigCustomizationSlot.NONE;
        }

        /// <summary>
        /// The name slot reports a non-empty entered name. Other slots set story variable
        /// pOptionChosen to whether the chosen item has a premium name, then report the item.
        /// Tracking is attempted on both paths but returns early without an item.
        /// </summary>
        private void SaveCustomization(StoriesUICommand obj)
        {
            if (this == null)
            {
                return;
            }
            ShowCustomizationCommand customiziationCommand = obj as ShowCustomizationCommand;
            if (customiziationCommand.customiaztionSlot == GameConfigCustomizationSlot.NAME)
            {
                if (!string.IsNullOrEmpty(customiziationCommand.customizedName) && onCustomizationNameUpdated != null)
                {
                    onCustomizationNameUpdated(customiziationCommand.customizationCharacter.characterId, customiziationCommand.customizationType, customiziationCommand.customizedName);
                }
            }
            else
            {
                IVariable confirmCustomizationVariable = GetVariable("pOptionChosen");
                if (confirmCustomizationVariable != null)
                {
                    confirmCustomizationVariable.SetBoolValue(customiziationCommand.customizationItem != null && !string.IsNullOrEmpty(customiziationCommand.customizationItem.premiumItemName));
                }
                else
                {
                    Debug.LogError("Can't find variable pOptionChosen to display proper feel good text");
                }
                if (customiziationCommand.customizationItem != null && onCustomizationUpdated != null)
                {
                    onCustomizationUpdated(customiziationCommand.customizationCharacter.characterId, customiziationCommand.customizationType, customiziationCommand.customiaztionSlot, customiziationCommand.customizationItem);
                }
            }
            SendCustomizationChoiceTrackingEvent(currentNode as ArticyCharacterCustomization, customiziationCommand.customizationItem, false, customiziationCommand.choiceTime);
        }

        /// <summary>
        /// Copies the confirmation screen's boolean result into story variable confirmChoice so
        /// later flow conditions can branch on it.
        /// </summary>
        private void ParseCustomizationConfirmation(StoriesUICommand obj)
        {
            if (this == null)
            {
                return;
            }
            ShowConfirmCustomizationCommand confirmCustomisazationCommand = obj as ShowConfirmCustomizationCommand;
            var confirmCustomizationVariable = GetVariable("confirmChoice");
            if (confirmCustomizationVariable != null)
            {
                confirmCustomizationVariable.SetBoolValue(confirmCustomisazationCommand.result);
            }
            else
            {
                Debug.LogError("Can't find variable confirmChoice for customization");
            }
        }

        /// <summary>
        /// A zero-cost option is accepted at once with no purchase. Otherwise an unaffordable
        /// option is rejected, and an affordable one is accepted and bought. The location tag for
        /// the purchase is built from previousAction.
        /// </summary>
        private void OnPremiumChoiceSelected(ShowTextBoxUICommand command)
        {
            if (command.chosenOption.cost == 0)
            {
                command.VerifyChoice(true);
                SoundManager.instance.PlaySound(StoriesSounds.SPEND_CURRENCY);
            }
            else
            {
                if (!premiumChoiceProvider.CanAffordPremiumChoce(command.chosenOption.premiumChoiceName))
                {
                    command.VerifyChoice(false);
                }
                else
                {
                    command.VerifyChoice(true);
                    SoundManager.instance.PlaySound(StoriesSounds.SPEND_CURRENCY);
                    eventDispatcher.Dispatch("PREMIUM_CHOICE_SELECTED");
                    // With no recorded action, falls back to the first output pin of the current
                    // node's first previous node.
                    if (string.IsNullOrEmpty(previousAction))
                    {
                        previousAction = currentNode.prevNodes[0].outputPins[0].actions;
                    }
                    string location = "Unknow";
                    if (!string.IsNullOrEmpty(previousAction))
                    {
                        // Example: action "b7.abcdefgh=1" splits to "b7" and "abcdefgh". The
                        // digits "7" become "007" and Insert(4, "_") gives "abcd_efgh", so
                        // location is "B007_abcd_efgh". The second part needs at least four
                        // characters, and the first part needs digits for int.Parse.
                        string[] nodeAndVariable = previousAction.Split('=');
                        string[] variableComponents = nodeAndVariable[0].Split('.');
                        string bookElement = Regex.Match(variableComponents[0], @"\d+").Value;
                        location = "B" + int.Parse(bookElement).ToString("D3") + "_" + variableComponents[1].Insert(4, "_");
                    }
                    premiumChoiceProvider.BuyPremiumChoice(command.chosenOption.premiumChoiceName, "Premium Choice", location);
                }
            }
        }

        /// <summary>
        /// Prices the item through the provider. Free items are accepted directly; unaffordable
        /// ones are rejected. Affordable items are bought under a book-only location, and then the
        /// choice is accepted.
        /// </summary>
        private void OnPremiumCustomizationSelected(ShowCustomizationCommand command)
        {
            if(premiumChoiceProvider.GetPremiumChoicePrice(command.customizationItem.premiumItemName) == 0)
            {
                command.VerifyChoice(true);
                SoundManager.instance.PlaySound(StoriesSounds.SPEND_CURRENCY);
            }
            else
            {
                if (!premiumChoiceProvider.CanAffordPremiumChoce(command.customizationItem.premiumItemName))
                {
                    command.VerifyChoice(false);
                }
                else
                {
                    SoundManager.instance.PlaySound(StoriesSounds.SPEND_CURRENCY);
                    // The location uses the digits of the book name only. For example, "book3"
                    // gives "B003"; a name without digits makes int.Parse throw.
                    string bookElement = Regex.Match(bookData.bookName, @"\d+").Value;
                    string location = "B" + int.Parse(bookElement).ToString("D3");
                    premiumChoiceProvider.BuyPremiumChoice(command.customizationItem.premiumItemName, "Customization", location);
                    command.VerifyChoice(true);
                }
            }

        }

        #region Game State
        /// <summary>
        /// Rebuilds a saved scene through the same queue: main background, optional split
        /// background, entering speakers, messenger and chirrup. Hidden characters are dispatched
        /// at once rather than queued. When the queue drains, OnCommandComplete sees
        /// isGameStateRestoring and raises onGameStateRestored.
        /// </summary>
        public void RestoreGameState(ChapterGameStateData gameStateData)
        {
            isGameStateRestoring = true;
            if (gameStateData.bgState != null && !string.IsNullOrEmpty(gameStateData.bgState.currentBg))
            {
                ChangeBackgroundUICommand bgChange = new ChangeBackgroundUICommand(
                    gameStateData.bgState.currentBg,
                    gameStateData.bgState.bgPart,
                    true,
                    gameStateData.bgState.backgroundTransitionType,
                    gameStateData.bgState.backgroundEffect,
                    gameStateData.bgState.bgEffectValue,
                    false,
                    0.0f,
                    0.0f,
                    gameStateData.currentMusic,
                    eventDispatcher);
                uiActions.Add(bgChange);

                // The split background reuses the main background's transition and effect but its
                // own part and effect value, and is marked not main.
                if (gameStateData.splitBgState != null && !string.IsNullOrEmpty(gameStateData.splitBgState.currentBg))
                {
                    bgChange = new ChangeBackgroundUICommand(
                        gameStateData.splitBgState.currentBg,
                        gameStateData.splitBgState.bgPart,
                        false,
                        gameStateData.bgState.backgroundTransitionType,
                        gameStateData.bgState.backgroundEffect,
                        gameStateData.splitBgState.bgEffectValue,
                        false,
                        0.0f,
                        0.0f,
                        gameStateData.currentMusic,
                        eventDispatcher);
                    uiActions.Add(bgChange);
                }
            }
            if (gameStateData.currentSpeakers.Count > 0)
            {
                StoriesUIMultiCommand multiCommand = new StoriesUIMultiCommand();
                foreach (CharacterGameStateData character in gameStateData.currentSpeakers)
                {
                    uiActions.Add(new MoveCharacterUICommand(bookData.GetCharacter(character.characterId), character.characterMood, character.angleMood, MovementType.ENTER, character.characterPosition, false, eventDispatcher));
                }
                uiActions.Add(multiCommand);
            }
            foreach (HiddenCharacterGameStateData character in gameStateData.hiddenSpeakers)
            {
                eventDispatcher.Dispatch(new CharacterEvent("SET_CHARACTER_AS_HIDDEN", bookData.GetCharacter(character.characterId), character.side));
            }
            if (!string.IsNullOrEmpty(gameStateData.messangerId))
            {
                ArticyCharacter toggleSpeaker = bookData.GetCharacter(gameStateData.messangerId);
                ToggleMessangerUICommand messangerToggle = new ToggleMessangerUICommand(true, toggleSpeaker, eventDispatcher);
                uiActions.Add(messangerToggle);
            }
            if (!string.IsNullOrEmpty(gameStateData.chirrupId))
            {
                ArticyCharacter toggleSpeaker = bookData.GetCharacter(gameStateData.chirrupId);
                ToggleChirrupUICommand chirrupToggle = new ToggleChirrupUICommand(true, toggleSpeaker, eventDispatcher);
                uiActions.Add(chirrupToggle);
            }
            // Drops any pending choice and running command so the restore queue starts from a
            // clean state.
            nextBranch = null;
            CleanCurrentCommand();
            if (uiActions.Count > 0)
            {
                ProcessQueue();
            }
            else
            {
                // With nothing queued, the restore finishes immediately, but only if a listener is
                // attached.
                if (onGameStateRestored != null)
                {
                    isGameStateRestoring = false;
                    onGameStateRestored();
                }
            }
        }
        #endregion Game State

        /// <summary>
        /// Handles effects of leaving a node: checkpoint notification, significant-character
        /// reactions and character-token rewards. Then it defers to the base exit.
        /// </summary>
        protected override void OnNodeExit(ArticyFlowObject currentNode)
        {
            if (currentNode is ArticyCheckpoint && onCheckpointReached != null)
            {
                onCheckpointReached();
            }

            if(currentNode is ArticySimpleDialog)
            {
                ArticySimpleDialog simpleDialog = currentNode as ArticySimpleDialog;
                // The reaction is skipped when significantTarget equals the literal "0x0" or names
                // no known character.
                if (simpleDialog.significantTarget != "0x0")
                {
                    ArticyCharacter character = bookData.GetCharacter(simpleDialog.significantTarget);
                    if (character != null)
                    {
                        GameStateDataSynchronizer dataSynchronizer = provider.components.TryGet<GameStateDataSynchronizer>();
                        CustomizationGameStateData characterCustomization = dataSynchronizer.currentChapter.GetCustomization(character.characterId, character.customizationType);
                        string customizationAssetPath = string.Empty;
                        if (characterCustomization != null)
                        {
                            // The reaction image uses the asset of the character's saved HEAD
                            // item; it stays empty when no customization or item is found.
                            GameConfigCustomizationItem item = gameConfig.GetBook(dataSynchronizer.currentBook.bookId).GetItemDefinition(character.characterId, GameConfigCustomizationSlot.HEAD, character.customizationType, characterCustomization.GetIDForSlot(GameConfigCustomizationSlot.HEAD));
                            if (item != null)
                            {
                                customizationAssetPath = item.assetName;
                            }
                        }
                        eventDispatcher.Dispatch(new SignificantReactionEvent("SHOW_SIGNIFICANT_REACTION", character, simpleDialog.significantReaction, simpleDialog.NarratorSignificantKey, simpleDialog.NarratorSignificantValue, customizationAssetPath));
                    }
                }

				foreach(ArticyReward reward in simpleDialog.rewards)
                {
                    if(reward.rewardType == RewardType.CHARACTER_TOKEN)
                    {
                        string bookElement = Regex.Match(bookData.bookName, @"\d+").Value;
                        // Uses the last chosen option's action, or this dialog's first output pin
                        // action if none was recorded yet.
                        if (string.IsNullOrEmpty(previousAction))
                        {
                            previousAction = simpleDialog.outputPins[0].actions;
                        }
                        string[] nodeAndVariable = previousAction.Split('=');
                        string[] variableComponents = nodeAndVariable[0].Split('.');
                        string location = "B" + int.Parse(bookElement).ToString("D3") + "_" + variableComponents[1].Insert(4, "_");
                        BookGameStateData bookState = dataSynchronizer.data.GetBook("book" + bookElement, false);
                        // Drops the last three characters of the reward name to get the character
                        // name checked against the book state. An eight-character name yields its
                        // first five.
                        string rewardName = reward.rewardName.Substring(0, reward.rewardName.Length - 3);
                        bool characterMet = bookState.IsCharacterMet(rewardName);
                        eventDispatcher.Dispatch(new TokenEvent("TOKEN_CLAIMED", reward.rewardName, characterMet, cachedTokenAnchor));
                        // Token tutorial is deferred to the next node entry.
                        ProcessTokenTutorial();
                        if (onTokensClaimed != null)
                        {
                            onTokensClaimed(reward.rewardName, location);
                        }
                    }
                }
            }

            base.OnNodeExit(currentNode);
        }

        /// <summary>
        /// Pops the front command, subscribes the completion handler and executes it, returning
        /// true. An empty queue cleans the current command and returns false.
        /// </summary>
        protected bool ProcessQueue()
        {
            if (uiActions.Count == 0)
            {
                CleanCurrentCommand();
                return false;
            }

            currentCommand = uiActions.PopFirst();
            currentCommand.onComplete += OnCommandComplete;
            currentCommand.Execute();

            return true;
        }

        /// <summary>
        /// Finds the exit branch whose next node id equals the chosen option id. It stores that
        /// branch, the choice time and the option's first pin action. If no branch matches, only
        /// flushNextNode is set.
        /// </summary>
        protected void SetNextBranch(StoriesUICommand command)
        {
            if (this == null)
            {
                return;
            }
            ShowTextBoxUICommand textboxCommand = command as ShowTextBoxUICommand;
            if (textboxCommand != null && textboxCommand.chosenOption != null)
            {
                foreach (ArticyFlowBranch branch in currentNodeBranches)
                {
                    if (branch.nextNode.id == textboxCommand.chosenOption.id)
                    {
                        nextBranch = branch;
                        timedChoice = textboxCommand.choiceTime;
                        previousAction = nextBranch.nextNode.outputPins[0].actions;
                        return;
                    }
                }
                flushNextNode = true;
            }
        }

        /// <summary>
        /// Keeps the most recent non-null token anchor; a text box without one leaves the previous
        /// anchor in place.
        /// </summary>
        protected void CacheTokenAnchor(StoriesUICommand command)
        {
            if (this == null)
            {
                return;
            }
            ShowTextBoxUICommand textboxCommand = command as ShowTextBoxUICommand;
            if (textboxCommand != null && textboxCommand.tokenAnchor != null)
            {
                cachedTokenAnchor = textboxCommand.tokenAnchor;
            }
        }

        /// <summary>
        /// Needs at least one branch whose next node has an output pin; otherwise indexing throws.
        /// </summary>
        public string GetCurrentNodeAction()
        {
            return currentNodeBranches[0].nextNode.outputPins[0].actions;
        }

        /// <summary>
        /// Reports closed screens, then starts the next queued command. When the queue is empty, a
        /// restore is reported as finished. Otherwise the story advances through the chosen branch,
        /// a timed default option or Continue.
        /// </summary>
        protected void OnCommandComplete(StoriesUICommand command)
        {
            if (this == null)
            {
                return;
            }
            if (command.IsTrackedAsScreen())
            {
                DataUtils.SafeCall(onScreenClosed, currentNode.technicalName);
            }
            if (!ProcessQueue())
            {
                if (isGameStateRestoring)
                {
                    isGameStateRestoring = false;
                    if (onGameStateRestored != null)
                    {
                        onGameStateRestored();
                    }
                }
                else
                {
                    if (nextBranch == null)
                    {
                        // With no recorded choice, the first option flagged as the timed default
                        // is taken and tracked as forced.
                        foreach (ArticyFlowBranch option in currentNodeBranches)
                        {
                            IArticyChoiceOption choiceOption = option.nextNode as IArticyChoiceOption;
                            if (choiceOption != null && choiceOption.IsTimeDefaultChoice())
                            {
                                SendChoiceTrackingEvent(currentNode as ArticySimpleDialog, previousAction, choiceOption, true, this.timedChoice);
                                ContinueBranch(option);
                                return;
                            }
                        }
                        Continue();
                    }
                    else
                    {
                        if (nextBranch != null)
                        {
                            // A choice counts as forced only when the finished command is a multi
                            // command that reports containing a forced choice.
                            bool isForcedChoice = false;
                            StoriesUIMultiCommand multiCommand;
                            if (command is StoriesUIMultiCommand)
                            {
                                multiCommand = command as StoriesUIMultiCommand;
                                isForcedChoice = multiCommand.ContainForcedChoice();
                            }
                            SendChoiceTrackingEvent(currentNode as ArticySimpleDialog, previousAction, nextBranch.nextNode as IArticyChoiceOption, isForcedChoice, this.timedChoice);
                            ContinueBranch(nextBranch);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds and sends a dialogue-chosen tracking event from the option's action string.
        /// Nothing is sent when the action is empty, the book config is missing or the chapter
        /// config is missing. An option with any character-token reward is flagged as carrying a
        /// premium reward.
        /// </summary>
        private void SendChoiceTrackingEvent(ArticySimpleDialog dialogNode, string outputNodePinAction, IArticyChoiceOption dialogueOption, bool isForced, float remainingTime = -1f)
        {
            bool containsPremiumReward = false;
            if (dialogueOption is ArticyDialogOption)
            {
                foreach (ArticyReward reward in (dialogueOption as ArticyDialogOption).rewards)
                {
                    if (reward.rewardType == RewardType.CHARACTER_TOKEN)
                    {
                        containsPremiumReward = true;
                    }
                }
            }

            GameStateDataSynchronizer dataSynchronizer = provider.components.TryGet<GameStateDataSynchronizer>();
            if (String.IsNullOrEmpty(outputNodePinAction))
            {
                return;
            }
            // Example with action "b7.abcdefgh=1". For a character chapter with trackingID 12, the
            // beat is "B007_S012_efgh" and the chapter id "B007_S012". For other chapters with
            // currentChapter 4, they are "B007_abcd_efgh" and "B007_C004".
            string[] nodeAndVariable = outputNodePinAction.Split('=');
            string[] variableComponents = nodeAndVariable[0].Split('.');
            string bookElement = Regex.Match(variableComponents[0], @"\d+").Value;
            string currentBookId = "B" + int.Parse(bookElement).ToString("D3");
            GameConfigBookDefinition bookDefinition = gameConfig.GetBook("book" + bookElement);
            if (bookDefinition != null)
            {
                GameConfigChapterDefinition chapterDefinition = bookDefinition.GetChapterConfig(currentChapter);
                if (chapterDefinition != null)
                {
                    string storyBeatColor = string.Empty;
                    string currentChapterID = string.Empty;
                    if (chapterDefinition is GameConfigCharacterChapterDefinition)
                    {
                        int trackingIDnum = Convert.ToInt32((chapterDefinition as GameConfigCharacterChapterDefinition).trackingID);
                        string trackingTargetId = variableComponents[1].Substring(4);
                        storyBeatColor = "B" + int.Parse(bookElement).ToString("D3") + "_S" + trackingIDnum.ToString("D3") + "_" + trackingTargetId;
                        currentChapterID = "B" + int.Parse(bookElement).ToString("D3") + "_S" + trackingIDnum.ToString("D3");
                    }
                    else
                    {
                        storyBeatColor = "B" + int.Parse(bookElement).ToString("D3") + "_" + variableComponents[1].Insert(4, "_");
                        currentChapterID = "B" + int.Parse(bookElement).ToString("D3") + "_C" + currentChapter.ToString("D3");
                    }
                    dataSynchronizer.data.tracking.MarkChapterFirstChoive(currentChapterID);
                    int iterationNumber = dataSynchronizer.data.tracking.GetChapterIteration(currentChapterID);
                    List<string> reasoncList = dataSynchronizer.data.tracking.IterationReasonChoiceSelection(nodeAndVariable[0], currentBookId, currentChapterID);
                    bool partOfPremiumPackage = !string.IsNullOrEmpty(dialogueOption.GetPremiumPurchaseName());
                    var dialogChosen = StoryBeatsTracking.DialogueChosen(storyBeatColor, nodeAndVariable[1], dialogNode.mood.ToString(), containsPremiumReward, partOfPremiumPackage, dialogNode.quizChoice, isForced, dialogNode.timedChoice);
                    dialogChosen.AddIteration(iterationNumber);
                    dialogChosen.AddIterationReason(reasoncList);
                    dialogChosen.AddTriggerName(dialogueOption.GetEventTriggerName());
                    dialogChosen.AddTriggerCategory(dialogueOption.GetEventTriggerCategory());
                    // Remaining time is added only when positive, rounded to whole seconds; the
                    // default -1 leaves it out.
                    if (remainingTime > 0)
                    {
                        dialogChosen.AddTime(Mathf.RoundToInt(remainingTime));
                    }
                    // Premium options with a positive price record the price as a negative
                    // currency delta.
                    if (partOfPremiumPackage && premiumChoiceProvider.GetPremiumChoicePrice(dialogueOption.GetPremiumPurchaseName()) > 0)
                    {
                        dialogChosen.AddCurrencyName("PremiumCurrencyDiamonds");
                        dialogChosen.AddCurrencyDelta(-premiumChoiceProvider.GetPremiumChoicePrice(dialogueOption.GetPremiumPurchaseName()));
                    }
                    dialogChosen.Track();
                }
            }
        }

        /// <summary>
        /// Tracking for customization picks, keyed by the book name's digits and the item name
        /// instead of a pin action. It sends "Customization" as mood and empty trigger fields, and
        /// nothing when no item was chosen.
        /// </summary>
        private void SendCustomizationChoiceTrackingEvent(ArticyCharacterCustomization dialogNode, GameConfigCustomizationItem customizationItem, bool isForced, float remainingTime = -1f)
        {
            if (customizationItem == null)
            {
                return;
            }
            GameStateDataSynchronizer dataSynchronizer = provider.components.TryGet<GameStateDataSynchronizer>();
            string bookElement = Regex.Match(bookData.bookName, @"\d+").Value;
            string currentBookId = "B" + int.Parse(bookElement).ToString("D3");
            GameConfigBookDefinition bookDefinition = gameConfig.GetBook("book" + bookElement);
            GameConfigChapterDefinition chapterDefinition = bookDefinition.GetChapterConfig(currentChapter);
            string storyBeatColor = string.Empty;
            string currentChapterID = string.Empty;
            if (chapterDefinition is GameConfigCharacterChapterDefinition)
            {
                int trackingIDnum = Convert.ToInt32((chapterDefinition as GameConfigCharacterChapterDefinition).trackingID);
                string trackingTargetId = customizationItem.name;
                storyBeatColor = "B" + int.Parse(bookElement).ToString("D3") + "_S" + trackingIDnum.ToString("D3") + "_" + trackingTargetId;
                currentChapterID = "B" + int.Parse(bookElement).ToString("D3") + "_S" + trackingIDnum.ToString("D3");
            }
            else
            {
                storyBeatColor = "B" + int.Parse(bookElement).ToString("D3") + "_" + customizationItem.name;
                currentChapterID = "B" + int.Parse(bookElement).ToString("D3") + "_C" + currentChapter.ToString("D3");
            }
            dataSynchronizer.data.tracking.MarkChapterFirstChoive(currentChapterID);
            int iterationNumber = dataSynchronizer.data.tracking.GetChapterIteration(currentChapterID);
            List<string> reasoncList = dataSynchronizer.data.tracking.IterationReasonChoiceSelection(storyBeatColor, currentBookId, currentChapterID);
            bool partOfPremiumPackage = !string.IsNullOrEmpty(customizationItem.premiumItemName);
            var dialogChosen = StoryBeatsTracking.DialogueChosen(storyBeatColor, storyBeatColor, "Customization", false, partOfPremiumPackage, false, isForced, false);
            dialogChosen.AddIteration(iterationNumber);
            dialogChosen.AddIterationReason(reasoncList);
            dialogChosen.AddTriggerName(string.Empty);
            dialogChosen.AddTriggerCategory(string.Empty);
            if (remainingTime > 0)
            {
                dialogChosen.AddTime(Mathf.RoundToInt(remainingTime));
            }
            if (partOfPremiumPackage && premiumChoiceProvider.GetPremiumChoicePrice(customizationItem.premiumItemName) > 0)
            {
                dialogChosen.AddCurrencyName("PremiumCurrencyDiamonds");
                dialogChosen.AddCurrencyDelta(-premiumChoiceProvider.GetPremiumChoicePrice(customizationItem.premiumItemName));
            }
            dialogChosen.Track();
        }

        /// <summary>
        /// Handles the node's two movement slots. When both are set, they run together in one multi
        /// command; when only one is set, it is queued alone. Invalid movements are logged and
        /// dropped.
        /// </summary>
        protected void ProcessCharacterMovement(ICharacterAnimation characterAnim, ArticyFlowObject node)
        {
            if (characterAnim.GetMovementType() != MovementType.NONE || characterAnim.GetMovementType_2() != MovementType.NONE)
            {
                StoriesUIMultiCommand multiCommand = null;
                if (characterAnim.GetMovementType() != MovementType.NONE && characterAnim.GetMovementType_2() != MovementType.NONE)
                {
                    multiCommand = new StoriesUIMultiCommand();
                }
                if (characterAnim.GetMovementType() != MovementType.NONE)
                {
                    MoveCharacterUICommand movement = new MoveCharacterUICommand(bookData.GetCharacter(characterAnim.GetAnimationTargetId()), Mood.UNDEFINED, false, characterAnim.GetMovementType(), characterAnim.GetCharacterPosition(), true, eventDispatcher);
                    if (!movement.IsValid())
                    {
                        Debug.LogError("Broken MoveCharacterUICommand for node " + node.id);
                    }
                    else
                    {
                        if (multiCommand != null)
                        {
                            multiCommand.AddCommand(movement);
                        }
                        else
                        {
                            uiActions.Add(movement);
                        }
                    }
                }
                if (characterAnim.GetMovementType_2() != MovementType.NONE)
                {
                    MoveCharacterUICommand movement = new MoveCharacterUICommand(bookData.GetCharacter(characterAnim.GetAnimationTargetId_2()), Mood.UNDEFINED, false, characterAnim.GetMovementType_2(), characterAnim.GetCharacterPosition_2(), true, eventDispatcher);
                    if (!movement.IsValid())
                    {
                        Debug.LogError("Broken MoveCharacterUICommand for node " + node.id);
                    }
                    else
                    {
                        if (multiCommand != null)
                        {
                            multiCommand.AddCommand(movement);
                        }
                        else
                        {
                            uiActions.Add(movement);
                        }
                    }
                }
                // A multi command that ends up invalid, for example when both movements were
                // dropped, is logged rather than queued.
                if (multiCommand != null)
				{
					if (!multiCommand.IsValid()) 
					{
						Debug.LogError ("Broken MultiCommand for movement in node " + node.id);
					} 
					else 
					{
						uiActions.Add (multiCommand);
					}
				}
            }
        }
         
        /// <summary>
        /// Empty override that does not call the base Update, so no per-frame work runs here.
        /// </summary>
        public override void Update()
        {
        }

        /// <summary>
        /// Cleans the running command, unsubscribes from the contextual currency and unregisters
        /// the animation listener, then clears the queue.
        /// </summary>
        public void Clean()
        {
            CleanCurrentCommand();
            if (contextualCurrency != null)
            {
                contextualCurrency.onValueChanged -= OnContextualVariableChange;
            }
            eventDispatcher.Unregister("CONTEXTUAL_CURRENCY_COUNT_COMPLETE", OnContextualVariableAnimationComplete);
            if (uiActions != null)
            {
                uiActions.Clear();
            }
        }
    }
}
