/*
 * Stages the dialog characters of a story scene in three on-screen slots (left, right and a shared
 * middle slot) and answers the UI events that enter, exit, zoom, spread, hide and customize them.
 * A character that needs a slot another character still occupies is queued under that slot and
 * entered from the slot's hide-complete callback, so requests resolve through animation callbacks
 * rather than at once. Exit-all and show-all requests keep one done flag per slot and report
 * completion only when all three are set. Skins come from the chapter's saved customization, with
 * fallback characters and default skins as backups. Init and InitData must run before any event
 * arrives, and Clean undoes the event registration and destroys cached character objects.
 */
using AppTemplateMaxi;
using GarraVel;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Event = GarraVel.Event;

namespace Stories {
    public class UICharacterManager : MonoBehaviour {

        /// <summary>
        /// Divisor that turns a horizontal distance into a zoom tween duration: an offset of 400
        /// gives 400 / 800 = 0.5.
        /// </summary>
        protected const float ZOOM_MOVE_SPEED = 800;
        /// <summary>
        /// Speed handed to the container's custom animation when the customization character slides
        /// in or out.
        /// </summary>
        protected const float CUSTOMIZATION_MOVE_SPEED = 1200;

        public ComponentsProvider componentsProvider;

        public UICharacterContainer leftUICharacter;
        public UICharacterContainer rightUICharacter;
        public UICharacterContainer middleUICharacter;
        public RectTransform customizationContainerLeft;
        public RectTransform customizationContainerRight;
        public RectTransform zoomInContainer;

        public TweenImageColor haloEffect;

        protected GameplayLoadedAssetsProvider assetProvdider;
        protected UIRenderTextureManager renderTextureManager;

        protected IEventDispatcher eventDispatcher;
        protected UIClickArea gameplayClickArea;
        protected ArticyCharacter lastSpeaker;

        /// <summary>
        /// One instantiated character object per asset ID, reused on every later entry and
        /// destroyed in Clean.
        /// </summary>
        protected Dictionary<string, GameObject> characterCache = new Dictionary<string, GameObject>();
        /// <summary>
        /// Customization preview choice held while the customization character is still queued
        /// behind a leaving left or middle character; it is applied once that character enters.
        /// </summary>
        protected GameConfigCustomizationSlot awaitingEnteringCharacterSlot;
        protected bool awaitingEnteringCharacterAngle;
        protected string awaitingEnteringCharacterSkin = string.Empty;
        /// <summary>
        /// Anchored position of the customization character before it is moved into a customization
        /// container; a zero position is not recorded, so the earlier value stays.
        /// </summary>
        protected Vector2 preCustomizationPosition;

        /// <summary>
        /// Anchored position inside the character container, saved before the zoom reparent so
        /// zoom-out can tween back to it after moving the object home.
        /// </summary>
        protected Vector2 preZoomInPosition;

        /// <summary>
        /// Logical occupant of each slot: set when entry starts and cleared in the matching
        /// hide-complete callback. A framed left or right character is not kept here; the render
        /// texture manager tracks it instead.
        /// </summary>
        public ArticyCharacter leftCharacter { get; protected set; }
        public ArticyCharacter rightCharacter { get; protected set; }
        public ArticyCharacter middleCharacter { get; protected set; }
        /// <summary>
        /// Which half the middle occupant was entered on, MIDDLE_LEFT or MIDDLE_RIGHT; both map to
        /// the one middle container.
        /// </summary>
        public CharacterSide middleCharacterSide { get; protected set; }

        protected ChapterGameStateData chapterData;
        protected GameConfigBookDefinition bookConfig;
        protected ArticyBookData aBookData;

        /// <summary>
        /// When a side is framed, enter and exit requests for it go to the render texture manager
        /// and its container is left alone.
        /// </summary>
        protected bool isFrameModeLeft;
        protected bool isFrameModeRight;

        /// <summary>
        /// While set, a character replacing another fades instead of playing the normal hide and
        /// show animations.
        /// </summary>
        protected bool isMultiDialog;

        /// <summary>
        /// Exit-all bookkeeping: each flag is set either from ExitCharacter's true return (slot
        /// already hidden) or from the slot's hide callback, and CheckExitAll reports once all
        /// three are set.
        /// </summary>
        protected bool exitAllLeftDone;
        protected bool exitAllRightDone;
        protected bool exitAllMiddleDone;
        protected bool exitAllInProgress;

        /// <summary>
        /// Show-all bookkeeping, filled the same way from the shown callbacks or directly for slots
        /// that have nothing to restore.
        /// </summary>
        protected bool showAllLeftDone;
        protected bool showAllRightDone;
        protected bool showAllMiddleDone;
        protected bool showAllInProgress;

        private string clothes = "Outdoors";

        private string head = "M1";

        /// <summary>
        /// Characters to bring back when temporarily hidden characters are shown again; filled by a
        /// temp hide or by SET_CHARACTER_AS_HIDDEN and cleared once show-all completes.
        /// </summary>
        public ArticyCharacter hiddenCharacterLeft;
        public ArticyCharacter hiddenCharacterRight;
        public ArticyCharacter hiddenCharacterMiddle;
        public CharacterSide hiddenCharacterMiddleSide;



        /// <summary>
        /// Slot used by customization; set when a character is shown for customization and read by
        /// preview, confirmation and exit.
        /// </summary>
        protected CharacterSide customizationCharacterSide;

        /// <summary>
        /// Fetches the shared services, hooks the click area and every container's show and hide
        /// callbacks and registers the event handlers. The services are dereferenced without null
        /// checks, so they must be present in the components provider.
        /// </summary>
        public void Init (GameplayLoadedAssetsProvider assetProvdider) {
            this.assetProvdider = assetProvdider;

            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            gameplayClickArea = componentsProvider.components.TryGet<UIClickArea>();
            renderTextureManager = componentsProvider.components.TryGet<UIRenderTextureManager>();

            gameplayClickArea.onClick += OnGameplayAreaClicked;

            eventDispatcher.Register(UIEvents.ENTER_CHARACTER, OnEnterCharacter);
            eventDispatcher.Register(UIEvents.EXIT_CHARACTER, OnExitCharacter);
            eventDispatcher.Register(UIEvents.ZOOM_IN_CHARACTER, OnZoomInCharacter);
            eventDispatcher.Register(UIEvents.ZOOM_OUT_CHARACTER, OnZoomOutCharacter);
            eventDispatcher.Register(UIEvents.SET_CHARACTER_AS_SPEAKER, OnSetCharacterAsSpeaker);
            eventDispatcher.Register(UIEvents.EXIT_ALL_CHARACTERS, OnExitAllCharacters);
            eventDispatcher.Register(UIEvents.EXIT_RIGHT_CHARACTER, OnExitRightCharacter);
            eventDispatcher.Register(UIEvents.SHOW_CHARACTER_FOR_CUSTOMZIATION, OnShowCharacterFromCustomization);
            eventDispatcher.Register(UIEvents.EXIT_CUSTOMIZATION_CHARACTER, OnExitCustomizationCharacter);
            eventDispatcher.Register(UIEvents.SET_CHARACTER_MOOD, OnSetCharacterMood);
            eventDispatcher.Register(UIEvents.UPDATE_CUSTOMIZATION_PREVIEW, OnUpdateCustomizationPreview);
            eventDispatcher.Register(UIEvents.ENABLE_FRAME_EFFECT, OnEnableFrameEffect);
            eventDispatcher.Register(UIEvents.DISABLE_FRAME_EFFECT, OnDisableFrameEffect);
            eventDispatcher.Register(UIEvents.SPREAD_OUT_CHARACTERS, OnSpreadOutCharacters);
            eventDispatcher.Register(UIEvents.ENABLE_MULTI_DIALOG, OnEnableMultiDialogMode);
            eventDispatcher.Register(UIEvents.DISABLE_MULTI_DIALOG, OnDisableMultiDialogMode);
            eventDispatcher.Register(UIEvents.SHOW_CUSTOMIZATION_CONFIRMATION, OnShowCustomizationConfirmation);
            eventDispatcher.Register(UIEvents.TEMP_HIDE_ALL_CHARACTERS, OnTempHideAllCharacters);
            eventDispatcher.Register(UIEvents.SHOW_TEMP_HIDEN_CHARACTERS, OnShowTempHiddeCharacters);

            eventDispatcher.Register(UIEvents.SET_CHARACTER_AS_HIDDEN, OnSetCharacterAsHidden);

            leftUICharacter.onHideComplete += OnLeftHidden;
            leftUICharacter.onShowComplete += OnLeftShown;

            rightUICharacter.onHideComplete += OnRightHidden;
            rightUICharacter.onShowComplete += OnRightShown;

            middleUICharacter.onHideComplete += OnMiddleHidden;
            middleUICharacter.onShowComplete += OnMiddleShown;

            leftUICharacter.isLeftSide = true;
        }

        /// <summary>
        /// Any side other than LEFT or RIGHT, including both middle halves, is stored as the middle
        /// character together with that side so the restore can enter it on the same half.
        /// </summary>
        private void OnSetCharacterAsHidden(Event obj) {
            CharacterEvent characterEvent = obj as CharacterEvent;
            if(characterEvent.characterSide == CharacterSide.LEFT) {
                hiddenCharacterLeft = characterEvent.character;
            } else if(characterEvent.characterSide == CharacterSide.RIGHT) {
                hiddenCharacterRight = characterEvent.character;
            } else {
                hiddenCharacterMiddle = characterEvent.character;
                hiddenCharacterMiddleSide = characterEvent.characterSide;
            }
        }

        /// <summary>
        /// Must run before characters are entered, because skin resolution reads chapterData,
        /// bookConfig and aBookData.
        /// </summary>
        public void InitData (ChapterGameStateData chapterData, GameConfigBookDefinition bookConfig, ArticyBookData aBookData) {
            this.chapterData = chapterData;
            this.bookConfig = bookConfig;
            this.aBookData = aBookData;
        }

        /// <summary>
        /// Sets exitAllInProgress before exiting so the hide callbacks count toward the aggregate.
        /// MIDDLE_LEFT is passed for the middle slot, but it reaches the same container whichever
        /// half is occupied. If all three slots are already hidden, every ExitCharacter returns
        /// true and CheckExitAll reports completion right away.
        /// </summary>
        void OnExitAllCharacters (Event obj) {
            ClearDialogboxes();
            exitAllInProgress = true;

            exitAllLeftDone = ExitCharacter(CharacterSide.LEFT);
            exitAllRightDone = ExitCharacter(CharacterSide.RIGHT);
            exitAllMiddleDone = ExitCharacter(CharacterSide.MIDDLE_LEFT);

            CheckExitAll();
        }

        /// <summary>
        /// With nothing stored, completion is reported at once. Otherwise each slot without a
        /// stored character is marked done up front, the rest are entered with NORMAL mood, and
        /// their shown callbacks finish the count through CheckShowAll.
        /// </summary>
        private void OnShowTempHiddeCharacters(Event obj) {
            if (hiddenCharacterLeft == null && hiddenCharacterRight == null && hiddenCharacterMiddle == null) {
                showAllInProgress = false;
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_SHOW_ALL_COMPLETE));
            } else {

                showAllInProgress = true;
                showAllLeftDone = false;
                showAllMiddleDone = false;
                showAllRightDone = false;

                if (hiddenCharacterLeft != null) {
                    EnterCharacter(hiddenCharacterLeft, CharacterSide.LEFT, Mood.NORMAL);
                } else {
                    showAllLeftDone = true;
                }
                if (hiddenCharacterRight != null) {
                    EnterCharacter(hiddenCharacterRight, CharacterSide.RIGHT, Mood.NORMAL);
                } else {
                    showAllRightDone = true;
                }
                if (hiddenCharacterMiddle != null) {
                    EnterCharacter(hiddenCharacterMiddle, hiddenCharacterMiddleSide, Mood.NORMAL);
                } else {
                    showAllMiddleDone = true;
                }
            }

        }

        /// <summary>
        /// Snapshots the current occupants into the hidden fields and then runs the same exit-all
        /// flow as OnExitAllCharacters, without hiding the dialog box. An empty slot leaves any
        /// earlier hidden entry for that slot untouched.
        /// </summary>
        private void OnTempHideAllCharacters(Event obj) {
            if (leftCharacter != null) {
                hiddenCharacterLeft = leftCharacter;
            }
            if (rightCharacter != null) {
                hiddenCharacterRight = rightCharacter;
            }
            if (middleCharacter!=null) {
                hiddenCharacterMiddle = middleCharacter;
                hiddenCharacterMiddleSide = middleCharacterSide;
            }
            exitAllInProgress = true;

            exitAllLeftDone = ExitCharacter(CharacterSide.LEFT);
            exitAllRightDone = ExitCharacter(CharacterSide.RIGHT);
            exitAllMiddleDone = ExitCharacter(CharacterSide.MIDDLE_LEFT);

            CheckExitAll();
        }

        /// <summary>
        /// Fires once per exit-all: clearing the in-progress flag keeps later hide callbacks from
        /// reporting it again.
        /// </summary>
        void CheckExitAll () {
            if (exitAllInProgress && exitAllLeftDone && exitAllRightDone && exitAllMiddleDone) {
                exitAllInProgress = false;
                eventDispatcher.Dispatch(UIEvents.CHARACTER_EXIT_ALL_COMPLETE);
            }
        }

        /// <summary>
        /// Clears the hidden fields on completion so a later show-all starts from an empty set.
        /// </summary>
        void CheckShowAll () {
            if (showAllInProgress && showAllLeftDone && showAllRightDone && showAllMiddleDone) {
                showAllInProgress = false;
                hiddenCharacterLeft = null;
                hiddenCharacterMiddle = null;
                hiddenCharacterRight = null;
                eventDispatcher.Dispatch(UIEvents.CHARACTER_SHOW_ALL_COMPLETE);
            }
        }


        /// <summary>
        /// With skipAnimation the right container is hidden directly through Hide(true) instead of
        /// ExitCharacter. An empty right slot is answered with a completion event that carries no
        /// character.
        /// </summary>
        void OnExitRightCharacter (Event e) {
            ClearDialogboxes();
            if (GetCharacter(CharacterSide.RIGHT) != null) {
                CharacterEvent characterEvt = e as CharacterEvent;
                if (characterEvt.skipAnimation) {
                    GetUICharacter(CharacterSide.RIGHT).SetUseLateUpdateCorrection(!isFrameModeRight);
                    GetUICharacter(CharacterSide.RIGHT).Hide(true);
                } else {
                    ExitCharacter(CharacterSide.RIGHT);
                }
            } else {
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE));
            }
        }

        /// <summary>
        /// Maps a requested position to a slot. For example, a PLAYER at DEFAULT goes LEFT and an
        /// NPC at DEFAULT goes RIGHT, while MIDDLE_DEFAULT puts them on MIDDLE_LEFT and
        /// MIDDLE_RIGHT. Any other position value gives INVALID, which callers log and answer at
        /// once.
        /// </summary>
        protected CharacterSide GetSideForCharacter (ArticyCharacter speaker, CharacterPosition position) {

            switch (position) {

                case CharacterPosition.DEFAULT:
                    return (speaker.cType == CharacterType.PLAYER) ? CharacterSide.LEFT : CharacterSide.RIGHT;
                case CharacterPosition.FORCE_LEFT:
                    return CharacterSide.LEFT;
                case CharacterPosition.MIDDLE_FORCE_LEFT:
                    return CharacterSide.MIDDLE_LEFT;
                case CharacterPosition.MIDDLE_DEFAULT:
                    return speaker.cType == CharacterType.PLAYER ? CharacterSide.MIDDLE_LEFT : CharacterSide.MIDDLE_RIGHT;
                default:
                    return CharacterSide.INVALID;

            }
        }

        /// <summary>
        /// Every branch answers with CHARACTER_EXIT_COMPLETE: immediately when the side is framed
        /// or invalid, when the slot holds someone else, or when the character is registered but
        /// its container is already hidden; from the hide callback when an exit animation is
        /// started.
        /// </summary>
        void OnExitCharacter (Event e) {
            CharacterEvent characterEvt = e as CharacterEvent;

            CharacterSide side = GetSideForCharacter(characterEvt.character, characterEvt.characterPosition);

            ClearDialogboxes();

            if ((side == CharacterSide.LEFT && isFrameModeLeft) || (side == CharacterSide.RIGHT && isFrameModeRight)) {
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE, characterEvt.character));
                return;
            }

            if (side == CharacterSide.INVALID) {
                Debug.LogError("Trying to exit wrong character type: " + characterEvt.character.cType);
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE, characterEvt.character));
            } else {
                if (GetCharacter(side) == characterEvt.character) {
                    if (GetUICharacter(side).IsShown()) {
                        ExitCharacter(side);
                    } else {
                        // The container is already hidden, so no hide callback will come; the slot
                        // is cleared here to keep the logical state in step.
                        if (side == CharacterSide.LEFT) {
                            leftCharacter = null;
                        } else if (side == CharacterSide.RIGHT) {
                            rightCharacter = null;
                        } else if (side == CharacterSide.MIDDLE_LEFT || side == CharacterSide.MIDDLE_RIGHT) {
                            middleCharacter = null;
                        }
                        eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE, characterEvt.character));
                    }
                } else {
                    eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE, characterEvt.character));
                }
            }
        }

        /// <summary>
        /// Reverse lookup of where a character currently sits; left is checked before right and
        /// middle, and a character in no slot gives INVALID.
        /// </summary>
        CharacterSide GetCharacterSide (ArticyCharacter character) {
            if (leftCharacter == character) {
                return CharacterSide.LEFT;
            } else if (rightCharacter == character) {
                return CharacterSide.RIGHT;
            } else if (middleCharacter == character) {
                return middleCharacterSide;
            }
            return CharacterSide.INVALID;
        }

        /// <summary>
        /// Enters a character on the side given by its position. A framed side renders it into the
        /// render texture and reports completion at once. An occupied slot is first exited, with
        /// the newcomer queued to enter from the hide callback. A character already shown in
        /// another slot is moved by queuing it on that slot and exiting it there.
        /// </summary>
        void OnEnterCharacter (Event e) {
            CharacterEvent characterEvt = e as CharacterEvent;

            CharacterSide side = GetSideForCharacter(characterEvt.character, characterEvt.characterPosition);

            if ((side == CharacterSide.LEFT && isFrameModeLeft) || (side == CharacterSide.RIGHT && isFrameModeRight)) {
                GameObject characterAsset = GetCharacterAsset(characterEvt.character, false);
                // The final argument is true only for a non-player on the left or middle-left, the
                // same rule EnterCharacter uses.
                Vector2 newSize = renderTextureManager.SetCharacter(characterEvt.character, characterAsset, side, (side == CharacterSide.LEFT || side == CharacterSide.MIDDLE_LEFT) && characterEvt.character.cType != CharacterType.PLAYER);
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ENTER_COMPLETE, characterEvt.character));
                // A framed character is tracked by the render texture manager, so the logical slot
                // is emptied; OnSetCharacterMood falls back to the manager's current characters
                // for this reason.
                if (side == CharacterSide.LEFT) {
                    leftCharacter = null;
                } else {
                    rightCharacter = null;
                }
                return;
            }

            if (side == CharacterSide.INVALID) {
                Debug.LogError("Trying to enter wrong character type: " + characterEvt.character.cType);
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ENTER_COMPLETE, characterEvt.character));
                return;
            }

            // Set when the character is already shown in a different slot, for example an NPC in
            // the middle asked to enter RIGHT. It is then not entered directly but queued on its
            // old slot and entered on the new side once that slot finishes hiding.
            bool ignoreMiddleCharacterOutAnim = false;

            CharacterSide characterSide = GetCharacterSide(characterEvt.character);
            if (characterSide != CharacterSide.INVALID && characterSide != side && GetUICharacter(characterSide).IsShown()) {
                ignoreMiddleCharacterOutAnim = true;
            }

            if (GetCharacter(side) != null && GetUICharacter(side).IsShown()) {
                if (GetCharacter(side) == characterEvt.character) {

                    UpdateMood(characterEvt.characterMood, characterEvt.angleMood, side);

                    // The same character re-entering only updates its mood, unless its container
                    // is spread with no middle character shown; then EnterCharacter runs again,
                    // whose Show call passes false for the middle-shown argument.
                    if (!GetUICharacter(side).IsSpread() || (middleCharacter != null && middleUICharacter.IsShown())) {
                        eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ENTER_COMPLETE, characterEvt.character));
                    } else {
                        if (!ignoreMiddleCharacterOutAnim) {
                            EnterCharacter(characterEvt.character, side, characterEvt.characterMood);
                        }
                    }

                } else {
                    ClearDialogboxes();

                    if (!ignoreMiddleCharacterOutAnim) {
                        // The newcomer fades in only when multi-dialog is on and the event does
                        // not opt out, and the current occupant fades out under the same
                        // multi-dialog setting.
                        AddAwaitingEnteringCharacter(side, new AwaitingCharacterData(characterEvt.character, side, characterEvt.characterMood, false, (isMultiDialog && !characterEvt.ignoreMultiDialogs)));
                    }
                    ExitCharacter(side, isMultiDialog);
                }
            } else {
                ClearDialogboxes();

                if (!ignoreMiddleCharacterOutAnim) {
                    EnterCharacter(characterEvt.character, side, characterEvt.characterMood);
                }

            }

            // Queued under the old slot but carrying the new side, so the hide callback of the old
            // slot enters it where it was requested.
            if (ignoreMiddleCharacterOutAnim) {
                AddAwaitingEnteringCharacter(characterSide, new AwaitingCharacterData(characterEvt.character, side, characterEvt.characterMood, false, (isMultiDialog && !characterEvt.ignoreMultiDialogs)));
                ExitCharacter(characterSide, isMultiDialog);
            }

            // After a left or right entry with the middle slot empty, a spread occupant on the
            // opposite side is entered again with NORMAL mood, replacing its previous mood.
            if(middleCharacter == null && side != CharacterSide.MIDDLE_LEFT && side != CharacterSide.MIDDLE_RIGHT && GetCharacter(GetOppositeSide(side)) != null && GetUICharacter(GetOppositeSide(side)).IsSpread()) {
                EnterCharacter(GetCharacter(GetOppositeSide(side)), GetOppositeSide(side), Mood.NORMAL);
            }
        }

        /// <summary>
        /// Appends to the queue of the slot whose hide will release the entry; the list is created
        /// when the key is missing or holds null. Several entries may pile up under one slot and
        /// all enter on the same hide.
        /// </summary>
        void AddAwaitingEnteringCharacter (CharacterSide side, AwaitingCharacterData data) {
            if (!awaitingEnteringCharacters.ContainsKey(side)) {
                awaitingEnteringCharacters.Add(side, new List<AwaitingCharacterData>());
            } else {
                if (awaitingEnteringCharacters[side] == null) {
                    awaitingEnteringCharacters[side] = new List<AwaitingCharacterData>();
                }
            }
            awaitingEnteringCharacters[side].Add(data);
        }

        /// <summary>
        /// Zoom is supported only for the left slot; any other character or an empty left slot gets
        /// an immediate completion, with an error logged when the left is empty.
        /// </summary>
        void OnZoomInCharacter (Event e) {
            CharacterEvent characterEvt = e as CharacterEvent;
            if (GetCharacter(CharacterSide.LEFT) != null) {
                if (GetCharacter(CharacterSide.LEFT) == characterEvt.character) {

                    UICharacterContainer container = GetUICharacter(CharacterSide.LEFT);
                    // The zoom moves the inner character object, not the container, so the
                    // container's late-update correction is turned off first.
                    GameObject character = container.currentUICharacter.gameObject;

                    container.SetUseLateUpdateCorrection(false);

                    preZoomInPosition = character.transform.AsRectTransform().anchoredPosition;
                    // SetParent keeps the world position, so anchoredPosition is now relative to
                    // the zoom container and the tween starts from where the character was on
                    // screen.
                    character.transform.SetParent(zoomInContainer);

                    Vector2 target = Vector2.zero;

                    UIBitmapCharacter uiCharacter = container.currentCharacter.GetComponent<UIBitmapCharacter>();
                    if(uiCharacter != null) {
                        target.x = uiCharacter.zommInOffset.x;
                        target.y = uiCharacter.zommInOffset.y;
                    }

                    // The duration is measured from the current x to 0, not to the offset target:
                    // at x = -600 it is 600 / 800 = 0.75. Completion is reported by
                    // OnZoomInComplete at the end of the sequence.
                    ActionInterval sequence = Sequence.Get(
                        MoveAnchoredPositionTo.Get(target, Math.Abs(character.transform.AsRectTransform().anchoredPosition.x / ZOOM_MOVE_SPEED)),
                        Call.Get(OnZoomInComplete)
                        );

                    sequence.Start(character.gameObject);

                    container.currentUICharacter.ZoomIn();

                    haloEffect.gameObject.SetActive(true);
                    haloEffect.Reset();
                    haloEffect.StartIn();
                } else {
                    eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ZOOM_IN_COMPLETE, characterEvt.character));
                }
            } else {
                Debug.LogError("Zoomed in character should already be entered");
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ZOOM_IN_COMPLETE, characterEvt.character));
            }
        }

        void OnZoomInComplete () {
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ZOOM_IN_COMPLETE, leftCharacter));
        }

        /// <summary>
        /// Moves the character back under its container first, then tweens to the saved position
        /// over the x distance: at x = 40 with a saved x of -360 the duration is 400 / 800 = 0.5.
        /// </summary>
        void OnZoomOutCharacter (Event e) {
            CharacterEvent characterEvt = e as CharacterEvent;
            if (GetCharacter(CharacterSide.LEFT) != null) {
                if (GetCharacter(CharacterSide.LEFT) == characterEvt.character) {
                    UICharacterContainer container = GetUICharacter(CharacterSide.LEFT);

                    container.currentUICharacter.transform.SetParent(container.transform);

                    ActionInterval sequence = Sequence.Get(
                        MoveAnchoredPositionTo.Get(preZoomInPosition, Math.Abs((container.currentUICharacter.transform.AsRectTransform().anchoredPosition.x - preZoomInPosition.x) / ZOOM_MOVE_SPEED)),
                        Call.Get(OnZoomOutComplete)
                        );

                    sequence.Start(container.currentUICharacter.gameObject);

                    container.currentUICharacter.ZoomOut();

                    haloEffect.gameObject.SetActive(true);
                    // The halo stays active while it plays out and is deactivated in
                    // OnZoomOutComplete.
                    haloEffect.StartOut();

                } else {
                    eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ZOOM_OUT_COMPLETE, characterEvt.character));
                }
            } else {
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ZOOM_OUT_COMPLETE, characterEvt.character));
            }
        }

        void OnZoomOutComplete () {
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ZOOM_OUT_COMPLETE, leftCharacter));
            haloEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// The slot is chosen by type alone (player left, NPC right), not by position. A different
        /// occupant is queued out with customizationMode set so the hide callback calls
        /// EnterCustomizationCharacter. The opposite slot and the middle slot are then cleared; for
        /// an INVALID side the opposite side is INVALID as well and has no character, so that exit
        /// is skipped.
        /// </summary>
        void OnShowCharacterFromCustomization (Event e) {
            CharacterEvent characterEvent = e as CharacterEvent;
            CharacterSide side = GetSide(characterEvent.character);

            customizationCharacterSide = side;
            if (GetCharacter(side) != null && GetUICharacter(side).IsShown()) {
                if (GetCharacter(side) == characterEvent.character) {
                    EnterCustomizationCharacter(characterEvent.character);
                } else {
                    AddAwaitingEnteringCharacter(side, new AwaitingCharacterData(characterEvent.character, side, characterEvent.characterMood, true));
                    ExitCharacter(side);
                }
            } else {
                EnterCustomizationCharacter(characterEvent.character);
            }

            if (GetCharacter(GetOppositeSide(side)) != null) {
                ExitCharacter(GetOppositeSide(side));
            }

            if(GetCharacter(CharacterSide.MIDDLE_LEFT) != null) {
                ExitCharacter(CharacterSide.MIDDLE_LEFT);
            }
        }

        void OnExitCustomizationCharacter (Event e) {
            CharacterEvent characterEvent = e as CharacterEvent;
            ExitCustomizationCharacter();
        }

        /// <summary>
        /// Left and right slots are checked before the render texture manager's framed characters;
        /// a character found nowhere is ignored.
        /// </summary>
        protected void OnSetCharacterMood (Event e) {
            CharacterEvent characterEvent = e as CharacterEvent;

            if (leftCharacter == characterEvent.character) {
                leftUICharacter.SetCharacterMood(characterEvent.characterMood, characterEvent.angleMood);
            } else if (rightCharacter == characterEvent.character) {
                rightUICharacter.SetCharacterMood(characterEvent.characterMood, characterEvent.angleMood);
            } else if (renderTextureManager.currentLeftArticyCharacter == characterEvent.character) {
                renderTextureManager.SetCharacterMood(characterEvent.characterMood, characterEvent.angleMood, true);
            } else if (renderTextureManager.currentRightArticyCharacter == characterEvent.character) {
                renderTextureManager.SetCharacterMood(characterEvent.characterMood, characterEvent.angleMood, false);
            }
        }

        /// <summary>
        /// Only the left queue is checked. If the customization character is still waiting there,
        /// the choice is stored and applied by OnLeftHidden after it enters; otherwise it is
        /// applied at once.
        /// </summary>
        void OnUpdateCustomizationPreview (Event e) {
            UICustomizationEvent customzationEvent = e as UICustomizationEvent;
            if (IsAwaitingEnteringCharacters(CharacterSide.LEFT) && awaitingEnteringCharacters[CharacterSide.LEFT][0] .customizationMode) {
                awaitingEnteringCharacterSkin = customzationEvent.chosenItem.assetName;
                awaitingEnteringCharacterSlot = customzationEvent.customiaztionSlot;
                awaitingEnteringCharacterAngle = customzationEvent.chosenItem.isAngled;
            } else {
                UpdateCustomizationItem(customzationEvent.chosenItem.assetName, customzationEvent.customiaztionSlot, customzationEvent.chosenItem.isAngled);
            }
        }

        /// <summary>
        /// True only when the slot has a queue list with at least one entry.
        /// </summary>
        bool IsAwaitingEnteringCharacters (CharacterSide side) {
            return awaitingEnteringCharacters.GetElement(side) != null && awaitingEnteringCharacters[side].Count > 0;
        }

        /// <summary>
        /// Forces the chosen item into its slot on the customization container's current asset,
        /// then sets the rendered copy to HAPPY with the item's angle, with the left flag taken
        /// from the customization side.
        /// </summary>
        protected void UpdateCustomizationItem (string item, GameConfigCustomizationSlot slot, bool isAngled) {
            UICharacterContainer container = GetUICharacter(customizationCharacterSide);

            UpdateSkin(container.currentCharacter, GetCharacter(customizationCharacterSide), isAngled, slot, item);

            renderTextureManager.SetCharacterMood(Mood.HAPPY, isAngled, customizationCharacterSide == CharacterSide.LEFT, true);

            head = item;
        }

        void Update () {

        }


        protected void ClearDialogboxes () {
            eventDispatcher.Dispatch(new UIBoxEvent(UIEvents.HIDE_CURRENT_BOX));
        }

        /// <summary>
        /// An INVALID side yields no container, so the call is ignored.
        /// </summary>
        protected void UpdateMood (Mood mood, bool angleMood, CharacterSide side) {
            UICharacterContainer container = GetUICharacter(side);
            if (container != null) {
                container.SetCharacterMood(mood, angleMood);
            }
        }

        /// <summary>
        /// Highlights the speaker and dims the other occupants, skipping framed sides. The left
        /// highlight is left alone while the character sits in the zoom container. Each speaker
        /// match dispatches its current mood as a mood effect.
        /// </summary>
        protected void OnSetCharacterAsSpeaker (Event e) {
            CharacterEvent characterEvt = e as CharacterEvent;

            lastSpeaker = characterEvt.character;
            if (!isFrameModeLeft && leftCharacter != null) {
                if (leftUICharacter.currentUICharacter.transform.parent != zoomInContainer) {
                    leftUICharacter.SetHighlight(leftCharacter == characterEvt.character);
                }
                if (leftCharacter == characterEvt.character) {
                    eventDispatcher.Dispatch(new MoodEffectEvent(UIEvents.START_MOOD_EFFECT, leftUICharacter.GetCurrentMood()));
                }
            }
            if (!isFrameModeRight && rightCharacter != null) {
                rightUICharacter.SetHighlight(rightCharacter == characterEvt.character);
                if (rightCharacter == characterEvt.character) {
                    eventDispatcher.Dispatch(new MoodEffectEvent(UIEvents.START_MOOD_EFFECT, rightUICharacter.GetCurrentMood()));
                }
            }
            if (middleCharacter != null) {
                middleUICharacter.SetHighlight(middleCharacter == characterEvt.character);
                if (middleCharacter == characterEvt.character) {
                    eventDispatcher.Dispatch(new MoodEffectEvent(UIEvents.START_MOOD_EFFECT, middleUICharacter.GetCurrentMood()));
                }
            }
        }

        /// <summary>
        /// Type-only mapping: PLAYER left, NPC right, anything else INVALID.
        /// </summary>
        protected CharacterSide GetSide (ArticyCharacter character) {
            switch (character.cType) {

                case CharacterType.PLAYER:
                    return CharacterSide.LEFT;
                case CharacterType.NPC:
                    return CharacterSide.RIGHT;
                default:
                    return CharacterSide.INVALID;
            }
        }

        /// <summary>
        /// Middle and INVALID sides have no opposite and return INVALID, for which GetCharacter and
        /// GetUICharacter return null.
        /// </summary>
        protected CharacterSide GetOppositeSide (CharacterSide side) {
            switch (side) {

                case CharacterSide.LEFT:
                    return CharacterSide.RIGHT;
                case CharacterSide.RIGHT:
                    return CharacterSide.LEFT;
                default:
                    return CharacterSide.INVALID;
            }
        }

        /// <summary>
        /// Both middle halves share one occupant and one container. INVALID gives null, and callers
        /// that dereference the container directly must not pass it.
        /// </summary>
        protected ArticyCharacter GetCharacter (CharacterSide side) {
            switch (side) {

                case CharacterSide.LEFT:
                    return leftCharacter;
                case CharacterSide.RIGHT:
                    return rightCharacter;
                case CharacterSide.MIDDLE_LEFT:
                case CharacterSide.MIDDLE_RIGHT:
                    return middleCharacter;
                default:
                    return null;

            }
        }

        protected UICharacterContainer GetUICharacter (CharacterSide side) {
            switch (side) {

                case CharacterSide.LEFT:
                    return leftUICharacter;
                case CharacterSide.RIGHT:
                    return rightUICharacter;
                case CharacterSide.MIDDLE_LEFT:
                case CharacterSide.MIDDLE_RIGHT:
                    return middleUICharacter;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns true when the container was already hidden and no hide callback is to be waited
        /// on. Returns false after starting a hide or fade-out, whose completion comes from the
        /// container's onHideComplete. Leaving as last speaker resets the mood effect to NORMAL in
        /// both cases.
        /// </summary>
        protected bool ExitCharacter (CharacterSide side, bool useFade=false) {

            // Late-update correction is turned off whenever the right side is framed, whichever
            // container is passed.
            GetUICharacter(side).SetUseLateUpdateCorrection(!isFrameModeRight);

            if (!GetUICharacter(side).IsShown()) {
                if (GetCharacter(side) == lastSpeaker) {
                    eventDispatcher.Dispatch(new MoodEffectEvent(UIEvents.START_MOOD_EFFECT, Mood.NORMAL));
                }
                return true;
            }

            // A running position tween is stopped before the hide so the two animations do not
            // overlap.
            if (GetUICharacter(side).GetTweenPosition().isPlaying) {
                GetUICharacter(side).GetTweenPosition().Stop(true, true);
            }

            if (useFade) {
                GetUICharacter(side).FadeOut(false);
            } else {
                GetUICharacter(side).Hide();
            }


            if (GetCharacter(side) == lastSpeaker) {
                eventDispatcher.Dispatch(new MoodEffectEvent(UIEvents.START_MOOD_EFFECT, Mood.NORMAL));
            }

            // When the middle leaves and no queued entry under this middle key targets a middle
            // half, spread left and right occupants are shown again at their current mood. If such
            // an entry is queued, they stay spread for the incoming middle character.
            if (side == CharacterSide.MIDDLE_LEFT || side == CharacterSide.MIDDLE_RIGHT) {
                bool spread = !IsAwaitingEnteringCharacters(side);
                if (!spread) {
                    spread = true;
                    foreach (AwaitingCharacterData data in awaitingEnteringCharacters[side]) {
                        if (data.side == CharacterSide.MIDDLE_LEFT || data.side == CharacterSide.MIDDLE_RIGHT) {
                            spread = false;
                            break;
                        }
                    }
                }

                if (spread) {
                    if (leftCharacter != null && leftUICharacter.IsSpread() && leftUICharacter.IsShown()) {
                        leftUICharacter.Show(leftUICharacter.GetCurrentMood());
                    }
                    if (rightCharacter != null && rightUICharacter.IsSpread() && rightUICharacter.IsShown()) {
                        rightUICharacter.Show(rightUICharacter.GetCurrentMood());
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Assigns the asset to the side's container and starts its show or fade-in, then records
        /// the logical occupant. A middle entry also spreads the left and right occupants. A left
        /// or right entry exits the opposite side when that side is framed and its container is
        /// shown.
        /// </summary>
        protected void EnterCharacter (ArticyCharacter character, CharacterSide side, Mood mood, bool useFade = false) {
            GameObject assetCharacter = GetCharacterAsset(character);
            UICharacterContainer characterContainer = GetUICharacter(side);
            UICharacterContainer opponentContainer = GetUICharacter(GetOppositeSide(side));

            Vector2 newSize = renderTextureManager.SetCharacter(character, assetCharacter, side, (side == CharacterSide.LEFT || side == CharacterSide.MIDDLE_LEFT) && character.cType != CharacterType.PLAYER);

            // The middle container also receives the side, so it knows which half it serves; its
            // flag is true only for a non-player on LEFT, which never holds for a middle side.
            if (characterContainer is UIMiddleCharacterContainer) {
                (characterContainer as UIMiddleCharacterContainer).SetCharacter(assetCharacter, character.characterSize, side, side == CharacterSide.LEFT && character.cType != CharacterType.PLAYER, newSize);
            } else {
                characterContainer.SetCharacter(assetCharacter, character.characterSize, side == CharacterSide.LEFT && character.cType != CharacterType.PLAYER, newSize);
            }

            if (useFade) {
                characterContainer.FadeIn(mood);
            } else {
                // The second argument tells the container whether a middle character is on screen.
                characterContainer.Show(mood, middleCharacter != null && middleUICharacter.IsShown());
            }


            bool opponentDisableFrame = false;
            if (side == CharacterSide.LEFT) {
                leftCharacter = character;
                opponentDisableFrame = isFrameModeRight;
            } else if (side == CharacterSide.RIGHT) {
                rightCharacter = character;
                opponentDisableFrame = isFrameModeLeft;
            } else {
                middleCharacter = character;
                middleCharacterSide = side;
                opponentDisableFrame = false;

                if (leftCharacter != null && !leftUICharacter.IsSpread()) {
                    leftUICharacter.Spread();
                }
                if (rightCharacter != null && !rightUICharacter.IsSpread()) {
                    rightUICharacter.Spread();
                }
            }

            if (opponentDisableFrame && GetUICharacter(GetOppositeSide(side)).IsShown()) {
                ExitCharacter(GetOppositeSide(side));
            }
        }

        /// <summary>
        /// Skips reassigning the asset when the container already holds the same cached object. The
        /// character is moved into the customization container of its side and slid to x = 0 with
        /// its y kept. The entry completion is reported from OnCustomizationEnterComplete.
        /// </summary>
        protected void EnterCustomizationCharacter (ArticyCharacter character) {
            GameObject assetCharacter = GetCharacterAsset(character);
            CharacterSide side = GetSide(character);
            UICharacterContainer uiCurrentCharacter = GetUICharacter(side);
            uiCurrentCharacter.SetUseLateUpdateCorrection(false);
            Vector2 newSize;

            if (uiCurrentCharacter.currentCharacter != assetCharacter) {
                newSize = renderTextureManager.SetCharacter(character, assetCharacter.gameObject, side, false);
                uiCurrentCharacter.SetCharacter(assetCharacter, character.characterSize, false, newSize);
            }

            uiCurrentCharacter.SetCharacterMood(Mood.HAPPY);

            if (uiCurrentCharacter.currentUICharacter.transform.AsRectTransform().anchoredPosition != Vector2.zero) {
                preCustomizationPosition = uiCurrentCharacter.currentUICharacter.transform.AsRectTransform().anchoredPosition;
            }
            uiCurrentCharacter.currentUICharacter.transform.SetParent(side == CharacterSide.LEFT ? customizationContainerLeft : customizationContainerRight);

            Vector2 targetPosition = new Vector2(0, (uiCurrentCharacter.currentUICharacter.transform.AsRectTransform().anchoredPosition.y));
            uiCurrentCharacter.DoCustomAnimation(targetPosition, CUSTOMIZATION_MOVE_SPEED, OnCustomizationEnterComplete, true, true);
            if (side == CharacterSide.LEFT) {
                leftCharacter = character;
            } else {
                rightCharacter = character;
            }

            uiCurrentCharacter.currentUICharacter.SetHighlight(true,false,true);

        }

        /// <summary>
        /// Reports the occupant of the customization side.
        /// </summary>
        void OnCustomizationEnterComplete () {
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ENTER_COMPLETE, customizationCharacterSide == CharacterSide.LEFT ? leftCharacter : rightCharacter));

        }

        /// <summary>
        /// Moves the character back into its container and tweens it to the container origin.
        /// Without a container or character object, completion is reported straight away.
        /// </summary>
        protected void ExitCustomizationCharacter () {
            UICharacterContainer uiCurrentCharacter = GetUICharacter(customizationCharacterSide);
            if (uiCurrentCharacter != null && uiCurrentCharacter.currentUICharacter != null) {
                uiCurrentCharacter.currentUICharacter.transform.SetParent(uiCurrentCharacter.transform);

                Vector2 targetPosition = new Vector2(0, 0);
                uiCurrentCharacter.DoCustomAnimation(targetPosition, CUSTOMIZATION_MOVE_SPEED, OnCustomizationExitComplete, true, false);
            } else {
                OnCustomizationExitComplete();
            }
        }

        /// <summary>
        /// Restores the late-update correction turned off on entry. The slot field is not cleared,
        /// so the character stays registered in its slot.
        /// </summary>
        void OnCustomizationExitComplete () {
            UICharacterContainer uiCurrentCharacter = GetUICharacter(customizationCharacterSide);
            uiCurrentCharacter.SetUseLateUpdateCorrection(true);
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE,customizationCharacterSide == CharacterSide.LEFT ? leftCharacter : rightCharacter));
        }

        /// <summary>
        /// Returns the cached instance for the asset ID with a refreshed skin, or instantiates,
        /// initializes and caches the prefab on first use. A missing prefab returns the placeholder
        /// of the player or NPC container when returnUnknown is set, or null otherwise; neither is
        /// cached, so the next call tries the load again.
        /// </summary>
        public GameObject GetCharacterAsset (ArticyCharacter aCharacter, bool returnUnknown = false) {
            string assetID = aCharacter.assetID;
            GameObject assetCharacter = characterCache.GetElement(assetID);
            if (assetCharacter != null) {
                UIBitmapCharacter uiCharacter = assetCharacter.GetComponent<UIBitmapCharacter>();
                UpdateSkin(assetCharacter, aCharacter, uiCharacter != null && uiCharacter.currentAngled);
                // Scale is normalized to 1 while keeping the sign of x: (-0.8, 0.9, 1) becomes
                // (-1, 1, 1).
                assetCharacter.transform.localScale = new Vector3(assetCharacter.transform.localScale.x < 0 ? -1 : 1, 1, 1);
                return assetCharacter;
            }
            assetCharacter = assetProvdider.GetObject<GameObject>(assetID);
            if (assetCharacter == null) {

                if (returnUnknown) {
                    UICharacterContainer uiCharacter = (aCharacter.cType == CharacterType.PLAYER ? leftUICharacter : rightUICharacter);
                    return uiCharacter.unknwonCharacter.gameObject;
                } else {
                    return null;
                }

            } else {
                assetCharacter = GameObject.Instantiate(assetCharacter);

                UIBitmapCharacter uiCharacter = assetCharacter.GetComponent<UIBitmapCharacter>();
                if (uiCharacter != null) {
                    uiCharacter.Init();
                } else {
                    Debug.LogError("Character " + assetID + " does not have a UIBitmapCharacter component");
                }


                // Skin is applied before the NORMAL mood is set, using the angle state Init left
                // on the component.
                UpdateSkin(assetCharacter, aCharacter, uiCharacter != null && uiCharacter.currentAngled);

                assetCharacter.transform.localScale = Vector3.one;

                if (uiCharacter != null) {
                    uiCharacter.SetMood(Mood.NORMAL, false);
                }

                characterCache.Add(assetID, assetCharacter);
                return assetCharacter;
            }
        }

        /// <summary>
        /// Resolves the head, hair and clothes assets and applies them. A forced slot and item
        /// override the lookup for that slot only; an empty forced item falls through to the normal
        /// lookup because of the IsNullOrEmpty checks. The isAngled argument is used only when HEAD
        /// is forced.
        /// </summary>
        protected void UpdateSkin (
            GameObject character,
            ArticyCharacter aCharacter,
            bool isAngled,
            GameConfigCustomizationSlot forceSlot = GameConfigCustomizationSlot.NONE,
            string forceItem = "") {
            UIBitmapCharacter uiCharacter = character.GetComponent<UIBitmapCharacter>();
            if (uiCharacter == null) {
                return;
            }

            // With no customization type and no fallback, the fixed skinID is passed as the third
            // argument and the first two are empty.
            if (aCharacter.customizationType == ArticyBookData.NONE && aCharacter.fallbackCustomization == ArticyBookData.NONE) {
                uiCharacter.SetSkin(string.Empty, string.Empty, aCharacter.skinID);
                return;
            }

            string headAsset = forceSlot == GameConfigCustomizationSlot.HEAD ? forceItem : string.Empty;
            string hairAsset = forceSlot == GameConfigCustomizationSlot.HAIR ? forceItem : string.Empty;
            string clothesAsset = forceSlot == GameConfigCustomizationSlot.CLOTHES ? forceItem : string.Empty;

            // Each slot is taken from the saved customization when the character marks it
            // customizable, otherwise from its fixed skin.
            if (string.IsNullOrEmpty(headAsset)) {
                if (aCharacter.customizeHead) {
                    headAsset = GetSlotSkin(GameConfigCustomizationSlot.HEAD, aCharacter);
                } else {
                    headAsset = aCharacter.headSkin;
                }
            }

            if (string.IsNullOrEmpty(hairAsset)) {
                if (aCharacter.customizeHair) {
                    hairAsset = GetSlotSkin(GameConfigCustomizationSlot.HAIR, aCharacter);
                } else {
                    hairAsset = aCharacter.hairSkin;
                }
            }

            if (string.IsNullOrEmpty(clothesAsset)) {
                if (aCharacter.customizeClothes) {
                    clothesAsset = GetSlotSkin(GameConfigCustomizationSlot.CLOTHES, aCharacter);
                } else {
                    clothesAsset = aCharacter.clothesSkin;
                }
            }

            // For players the angle flag follows the head item saved in the "DEFAULT"
            // customization, and a forced HEAD overrides it. For other characters the flag is left
            // as it was.
            if (aCharacter.cType == CharacterType.PLAYER) {
                CustomizationGameStateData customization = chapterData.GetCustomization(aCharacter.characterId, "DEFAULT");
                if (customization != null) {
                    GameConfigCustomizationItem item = bookConfig.GetItemDefinition(aCharacter.characterId, GameConfigCustomizationSlot.HEAD, "DEFAULT", customization.GetIDForSlot(GameConfigCustomizationSlot.HEAD));
                    if (item != null) {
                        uiCharacter.currentAngled = item.isAngled;
                    }
                }
                if (forceSlot == GameConfigCustomizationSlot.HEAD) {
                    uiCharacter.currentAngled = isAngled;
                }
            }

            uiCharacter.SetSkin(headAsset, hairAsset, clothesAsset);
        }

        /// <summary>
        /// Looks up the saved item for the slot under the character's customization type. An
        /// unsaved slot (no data or ID 0) or an item without a definition falls back to the
        /// fallback character's customization, and then to the default skin. Each fallback is
        /// resolved recursively, so a fallback chain must end at a character without a fallback for
        /// the recursion to stop.
        /// </summary>
        protected string GetSlotSkin (GameConfigCustomizationSlot slot, ArticyCharacter aCharacter) {
            if (aCharacter.customizationType != ArticyBookData.NONE) {

                CustomizationGameStateData data = chapterData.GetCustomization(aCharacter.characterId, aCharacter.customizationType);

                if (data == null || data.GetIDForSlot(slot) == 0) {
                    //try fallback
                    if (aCharacter.fallbackCustomization != ArticyBookData.NONE) {
                        ArticyCharacter otherCharacter = aBookData.GetCharacterByCustomizationType(aCharacter.characterId, aCharacter.fallbackCustomization);
                        if (otherCharacter != null) {
                            return GetSlotSkin(slot, otherCharacter);
                        } else {
                            Debug.LogError(aCharacter.technicalName + " has a fallback set to customization type " + aCharacter.fallbackCustomization + " but no character has this customization set!");
                            return GetSlotDefaultSkin(aCharacter, slot);
                        }
                    } else {
                        return GetSlotDefaultSkin(aCharacter, slot);
                    }
                } else {
                    GameConfigCustomizationItem item = bookConfig.GetItemDefinition(aCharacter.characterId, slot, aCharacter.customizationType, data.GetIDForSlot(slot));
                    if (item != null) {

                        // Hair follows the head's angle: with an angled head item, hair asset "h"
                        // is returned as "h_angle".
                        if (slot == GameConfigCustomizationSlot.HAIR) {
                            GameConfigCustomizationItem headitem = bookConfig.GetItemDefinition(aCharacter.characterId, GameConfigCustomizationSlot.HEAD, aCharacter.customizationType, data.GetIDForSlot(GameConfigCustomizationSlot.HEAD));
                            if (headitem != null) {
                                return headitem.isAngled ? item.assetName + "_angle" : item.assetName;
                            }
                        }

                        return item.assetName;
                    } else {
                        Debug.LogError("Player has an customization element with id "+ data.GetIDForSlot(slot) + " for "+ slot + " in customization " + aCharacter.customizationType + " but no definition in book config for book " + bookConfig.bookId + " found");
                        if (aCharacter.fallbackCustomization != ArticyBookData.NONE) {
                            return GetSlotSkin(slot, aBookData.GetCharacterByCustomizationType(aCharacter.characterId, aCharacter.fallbackCustomization));
                        } else {
                            return GetSlotDefaultSkin(aCharacter, slot);
                        }
                    }
                }

            } else if (aCharacter.fallbackCustomization != ArticyBookData.NONE) {
                ArticyCharacter otherCharacter = aBookData.GetCharacterByCustomizationType(aCharacter.characterId, aCharacter.fallbackCustomization);
                return otherCharacter != null ? GetSlotSkin(slot, otherCharacter) : GetSlotDefaultSkin(aCharacter, slot);
            } else {
                return GetSlotDefaultSkin(aCharacter, slot);
            }
        }

        /// <summary>
        /// Fixed skin for the slot; any other slot value logs and returns an empty string.
        /// </summary>
        public string GetSlotDefaultSkin (ArticyCharacter character, GameConfigCustomizationSlot slot) {
            switch (slot) {
                case GameConfigCustomizationSlot.CLOTHES:
                    return character.clothesSkin;

                case GameConfigCustomizationSlot.HAIR:
                    return character.hairSkin;
                case GameConfigCustomizationSlot.HEAD:
                    return character.headSkin;

                default:
                    Debug.LogError("Unknwon slot type " + slot);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reports the entry and, during a show-all, marks the right slot done.
        /// </summary>
        void OnRightShown (UICharacterContainer obj) {
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ENTER_COMPLETE, rightCharacter));
            if (showAllInProgress) {
                showAllRightDone = true;
                CheckShowAll();
            }
        }

        /// <summary>
        /// Clears the slot before dispatching so listeners see it empty, then enters everything
        /// queued behind it, each entry on its own target side. When the first entry is in
        /// customization mode, only that one enters as the customization character. The queue is
        /// cleared afterwards either way.
        /// </summary>
        void OnRightHidden (UICharacterContainer obj) {
            ArticyCharacter hiddenCharacter = rightCharacter;
            rightCharacter = null;
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE, hiddenCharacter));

            if (IsAwaitingEnteringCharacters(CharacterSide.RIGHT)) {

                if (!awaitingEnteringCharacters[CharacterSide.RIGHT][0].customizationMode) {
                    foreach (AwaitingCharacterData data in awaitingEnteringCharacters[CharacterSide.RIGHT]) {
                        EnterCharacter(data.character, data.side, data.mood, data.useFade);
                    }
                } else {
                    EnterCustomizationCharacter(awaitingEnteringCharacters[CharacterSide.RIGHT][0].character);
                }
                awaitingEnteringCharacters[CharacterSide.RIGHT].Clear();

            }

            if (exitAllInProgress) {
                exitAllRightDone = true;
                CheckExitAll();
            }
        }

        void OnLeftShown (UICharacterContainer obj) {
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ENTER_COMPLETE, leftCharacter));
            if (showAllInProgress) {
                showAllLeftDone = true;
                CheckShowAll();
            }
        }

        /// <summary>
        /// Same as the right slot, except that a customization entry also applies the preview
        /// choice stored by OnUpdateCustomizationPreview and then clears the stored skin.
        /// </summary>
        void OnLeftHidden (UICharacterContainer obj) {
            ArticyCharacter hiddenCharacter = leftCharacter;
            leftCharacter = null;
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE, hiddenCharacter));

            if (IsAwaitingEnteringCharacters(CharacterSide.LEFT)) {
                if (!awaitingEnteringCharacters[CharacterSide.LEFT][0].customizationMode) {
                    foreach (AwaitingCharacterData data in awaitingEnteringCharacters[CharacterSide.LEFT]) {
                        EnterCharacter(data.character, data.side, data.mood, data.useFade);
                    }
                    awaitingEnteringCharacters[CharacterSide.LEFT].Clear();
                } else {
                    EnterCustomizationCharacter(awaitingEnteringCharacters[CharacterSide.LEFT][0].character);
                    awaitingEnteringCharacters[CharacterSide.LEFT].Clear();
                    UpdateCustomizationItem(awaitingEnteringCharacterSkin, awaitingEnteringCharacterSlot, awaitingEnteringCharacterAngle);
                    awaitingEnteringCharacterSkin = string.Empty;
                }
            }

            if (exitAllInProgress) {
                exitAllLeftDone = true;
                CheckExitAll();
            }
        }

        void OnMiddleShown (UICharacterContainer obj) {
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_ENTER_COMPLETE, middleCharacter));
            if (showAllInProgress) {
                showAllMiddleDone = true;
                CheckShowAll();
            }
        }

        /// <summary>
        /// The middle slot has two queue keys. MIDDLE_LEFT is replayed when it has entries,
        /// otherwise MIDDLE_RIGHT, so only one key is processed per hide.
        /// </summary>
        void OnMiddleHidden (UICharacterContainer obj) {
            ArticyCharacter hiddenCharacter = middleCharacter;
            middleCharacter = null;
            eventDispatcher.Dispatch(new CharacterEvent(UIEvents.CHARACTER_EXIT_COMPLETE, hiddenCharacter));

            CharacterSide characterSide = CharacterSide.MIDDLE_LEFT;
            if (!IsAwaitingEnteringCharacters(characterSide)) {
                characterSide = CharacterSide.MIDDLE_RIGHT;
            }
            if (IsAwaitingEnteringCharacters(characterSide)) {
                if (!awaitingEnteringCharacters[characterSide][0].customizationMode) {
                    foreach (AwaitingCharacterData data in awaitingEnteringCharacters[characterSide]) {
                        EnterCharacter(data.character, data.side, data.mood, data.useFade);
                    }
                    awaitingEnteringCharacters[characterSide].Clear();
                } else {
                    EnterCustomizationCharacter(awaitingEnteringCharacters[characterSide][0].character);
                    awaitingEnteringCharacters[characterSide].Clear();
                    UpdateCustomizationItem(awaitingEnteringCharacterSkin, awaitingEnteringCharacterSlot, awaitingEnteringCharacterAngle);
                    awaitingEnteringCharacterSkin = string.Empty;
                }
            }

            if (exitAllInProgress) {
                exitAllMiddleDone = true;
                CheckExitAll();
            }
        }

        /// <summary>
        /// Spreads each occupied side that isn't spread yet. The completion handler is assigned,
        /// replacing any earlier one, on the last container spread, which is the right one when
        /// both spread. With nothing to spread, completion is reported at once.
        /// </summary>
        void OnSpreadOutCharacters (Event obj) {
            UICharacterContainer uiCharacter = null;
            if (GetCharacter(CharacterSide.LEFT) !=null && !GetUICharacter(CharacterSide.LEFT).IsSpread()) {
                uiCharacter = GetUICharacter(CharacterSide.LEFT);
                uiCharacter.Spread();
            }
            if (GetCharacter(CharacterSide.RIGHT) !=null && !GetUICharacter(CharacterSide.RIGHT).IsSpread()) {
                uiCharacter = GetUICharacter(CharacterSide.RIGHT);
                uiCharacter.Spread();
            }
            if(uiCharacter!=null) {
                ClearDialogboxes();
                uiCharacter.onSpreadComplete = (UICharacterContainer character) => {
                    eventDispatcher.Dispatch(new CharacterEvent(UIEvents.SPREAD_OUT_CHARACTERS_COMPLETE));
                };
            } else {
                eventDispatcher.Dispatch(new CharacterEvent(UIEvents.SPREAD_OUT_CHARACTERS_COMPLETE));
            }
        }

        /// <summary>
        /// A click during a left or right animation jumps it to its end and claims the click area's
        /// lock; the middle container is not checked.
        /// </summary>
        void OnGameplayAreaClicked () {
            if (leftUICharacter.IsAnimating()) {
                leftUICharacter.ForceFinishAnimation();
                gameplayClickArea.CheckAndClaimLock();
            }

            if (rightUICharacter.IsAnimating()) {
                rightUICharacter.ForceFinishAnimation();
                gameplayClickArea.CheckAndClaimLock();
            }
        }

        /// <summary>
        /// Clears the flags named by the event; right late-update correction is turned back on
        /// whenever right framing ends up off.
        /// </summary>
        void OnDisableFrameEffect (Event obj) {
            FramedCharacterEffectEvent e = obj as FramedCharacterEffectEvent;
            if (e.affectLeftCharacter) {
                isFrameModeLeft = false;
            }
            if (e.affectRightCharacter) {
                isFrameModeRight = false;

            }

            if (!isFrameModeRight) {
                rightUICharacter.SetUseLateUpdateCorrection(true);
            }
        }

        /// <summary>
        /// Only sets the flags; container masks change through UpdateFrameMode.
        /// </summary>
        void OnEnableFrameEffect (Event obj) {
            FramedCharacterEffectEvent e = obj as FramedCharacterEffectEvent;
            if (e.affectLeftCharacter) {
                isFrameModeLeft = true;

            }
            if (e.affectRightCharacter) {
                isFrameModeRight = true;

            }
        }

        /// <summary>
        /// Applies the framing flags to the left and right container masks.
        /// </summary>
        protected void UpdateFrameMode () {
            if (leftUICharacter != null) {
                leftUICharacter.SetMasked(isFrameModeLeft);
            }
            if (rightUICharacter != null) {
                rightUICharacter.SetMasked(isFrameModeRight);
            }
        }

        void OnDisableMultiDialogMode (Event obj) {
            isMultiDialog = false;
        }

        void OnEnableMultiDialogMode (Event obj) {
            isMultiDialog = true;
        }

        /// <summary>
        /// Drops the book data, unregisters each event handler Init registered and destroys every
        /// cached character instance.
        /// </summary>
        public void Clean () {
            aBookData = null;
            eventDispatcher.Unregister(UIEvents.ENTER_CHARACTER, OnEnterCharacter);
            eventDispatcher.Unregister(UIEvents.EXIT_CHARACTER, OnExitCharacter);
            eventDispatcher.Unregister(UIEvents.SET_CHARACTER_AS_SPEAKER, OnSetCharacterAsSpeaker);
            eventDispatcher.Unregister(UIEvents.ZOOM_IN_CHARACTER, OnZoomInCharacter);
            eventDispatcher.Unregister(UIEvents.ZOOM_OUT_CHARACTER, OnZoomOutCharacter);
            eventDispatcher.Unregister(UIEvents.EXIT_ALL_CHARACTERS, OnExitAllCharacters);
            eventDispatcher.Unregister(UIEvents.EXIT_RIGHT_CHARACTER, OnExitRightCharacter);
            eventDispatcher.Unregister(UIEvents.SHOW_CHARACTER_FOR_CUSTOMZIATION, OnShowCharacterFromCustomization);
            eventDispatcher.Unregister(UIEvents.EXIT_CUSTOMIZATION_CHARACTER, OnExitCustomizationCharacter);
            eventDispatcher.Unregister(UIEvents.SET_CHARACTER_MOOD, OnSetCharacterMood);
            eventDispatcher.Unregister(UIEvents.UPDATE_CUSTOMIZATION_PREVIEW, OnUpdateCustomizationPreview);
            eventDispatcher.Unregister(UIEvents.ENABLE_FRAME_EFFECT, OnEnableFrameEffect);
            eventDispatcher.Unregister(UIEvents.DISABLE_FRAME_EFFECT, OnDisableFrameEffect);
            eventDispatcher.Unregister(UIEvents.SPREAD_OUT_CHARACTERS, OnSpreadOutCharacters);
            eventDispatcher.Unregister(UIEvents.ENABLE_MULTI_DIALOG, OnEnableMultiDialogMode);
            eventDispatcher.Unregister(UIEvents.DISABLE_MULTI_DIALOG, OnDisableMultiDialogMode);
            eventDispatcher.Unregister(UIEvents.SHOW_CUSTOMIZATION_CONFIRMATION, OnShowCustomizationConfirmation);
            eventDispatcher.Unregister(UIEvents.TEMP_HIDE_ALL_CHARACTERS, OnTempHideAllCharacters);
            eventDispatcher.Unregister(UIEvents.SHOW_TEMP_HIDEN_CHARACTERS, OnShowTempHiddeCharacters);
            eventDispatcher.Unregister(UIEvents.SET_CHARACTER_AS_HIDDEN, OnSetCharacterAsHidden);

            foreach (KeyValuePair<string, GameObject> elem in characterCache) {
                Destroy(elem.Value);
            }
            characterCache.Clear();
        }

        /// <summary>
        /// Highlights the customization container; an INVALID side has no container and is ignored.
        /// </summary>
        void OnShowCustomizationConfirmation (Event obj) {
            UICharacterContainer uiCharacter = GetUICharacter(customizationCharacterSide);
            if (uiCharacter != null) {
                uiCharacter.SetHighlight(true);
            }
        }

        /// <summary>
        /// A queued entry: side is the slot it will enter, which can differ from the queue key it
        /// waits under, and useFade selects a fade-in.
        /// </summary>
        protected class AwaitingCharacterData {
            public ArticyCharacter character;
            public Mood mood;
            public bool customizationMode;
            public bool useFade;
            public CharacterSide side;

            public AwaitingCharacterData (ArticyCharacter character, CharacterSide side, Mood mood, bool customizationMode = false, bool useFade = false) {
                this.character = character;
                this.mood = mood;
                this.customizationMode = customizationMode;
                this.useFade = useFade;
                this.side = side;
            }
        }
        /// <summary>
        /// Queues keyed by the slot whose hide-complete callback releases them; filled by
        /// AddAwaitingEnteringCharacter and cleared after replay.
        /// </summary>
        protected Dictionary<CharacterSide, List<AwaitingCharacterData>> awaitingEnteringCharacters = new Dictionary<CharacterSide,List<AwaitingCharacterData>>();
    }
}
