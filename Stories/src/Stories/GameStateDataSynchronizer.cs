/*
 * Keeps the player's saved progress (the PlayerGameStateData in data) in step with the story
 * traverser and the gameplay UI, and writes it to Spil's private game state. Init loads and parses
 * the stored JSON, applies chapter patches and starts a loop that calls FlushIfDirty about once a
 * second. Handlers and public setters change data and set isDataDirty; the change is written on
 * the next tick of that loop, or at once where a method calls FlushIfDirty itself.
 * SetCurrentChapter must run before the traverser and UI handlers, since they write into
 * currentBook, currentChapter and currentBookConfig. Clean writes any pending change and detaches
 * all handlers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GarraVel;
using GarraVel.Equations;
using UnityEngine;

namespace Stories
{
	public class GameStateDataSynchronizer
	{
		/// <summary>
		/// Written to messangerId or chirrupId when a show event carries no character, so "shown
		/// without a character" differs from "hidden", which is stored as an empty string.
		/// </summary>
		public const string USER_UNSET = "UNSET";

		/// <summary>
		/// Invoked through DataUtils.SafeCall as the last step of Init, after the data is loaded
		/// and patches are applied.
		/// </summary>
		public Action onInitialized;

		public PlayerGameStateData data;

		protected StoriesTraverser storiesTraverser;

		public bool startupEndTrackingSend = false;

		/// <summary>
		/// Set by every change to data and cleared only by FlushIfDirty after a successful write,
		/// so several changes within one second are saved together.
		/// </summary>
		protected bool isDataDirty;

		/// <summary>
		/// Repeating one-second delay followed by FlushIfDirty, started on ActionManager's game
		/// object during Init.
		/// </summary>
		protected RepeatForever flushCheckAction;

		protected ulong flushCheckActionToken;

		public BookGameStateData currentBook {get; protected set;}

		public GameConfigBookDefinition currentBookConfig {get; protected set;}

		public ChapterGameStateData currentChapter {get; protected set;}

		/// <summary>
		/// True only while FillVariablesWithChapterData restores saved values, so
		/// OnVariableValueChanged does not copy those same values back into the chapter.
		/// </summary>
		protected bool isVariableInitializationPhase = false;

		public bool isInitialized {get; private set;}

		protected GameComponents gameComponents;

		protected UIBackgroundManager bgManager;
		protected UICharacterManager characterManager;

		protected PlayerInventory inventory;

		protected GameConfig gameConfig;
		protected IEventDispatcher eventDispatcher;
		protected GameplaySoundsManager gameplaySoundManager;

		/// <summary>
		/// When true, FlushIfDirty never writes, so the stored state stays as it was, whatever
		/// changes are made in memory.
		/// </summary>
		public bool disableSynchronization = false;

		/**
		 * Counter of node calls and force flush after its limit is reached. Prevents 
		 * lose of progress if game crash.
		 */
		protected int nodeSyncCounter;

		/// <summary>
		/// isInitialized is set before any loading, so it is true even if parsing fails. The order
		/// matters: data must exist before ApplyPatches, because PatchingManager reads it through
		/// gameComponents.
		/// </summary>
		public void Init(GameComponents gameComponents)
		{
			isInitialized = true;
			this.gameComponents = gameComponents;
			gameConfig = gameComponents.TryGet<GameConfig>();

			string jsonData = SpilGames.Unity.Spil.Instance.GetPrivateGameState();
			if (string.IsNullOrEmpty(jsonData))
			{
				data = new PlayerGameStateData();
			}
			else
			{
				// The stored text is unescaped before parsing; an empty or missing value simply
				// gives a new default PlayerGameStateData.
				jsonData = Regex.Unescape(jsonData);
				data = JsonUtility.FromJson<PlayerGameStateData>(jsonData);

				// When parsing fails, the error is logged and empty data is used. It is never
				// saved, so the stored state is left as it is.
				if (data == null)
				{
					Debug.LogError("Failed parsing user json - " + jsonData);
					data = new PlayerGameStateData();
					disableSynchronization = true;
				}
			}

			// Builds the periodic save: wait 1 second, call FlushIfDirty, repeat. Nothing is
			// written on a tick unless isDataDirty is set.
			flushCheckAction = RepeatForever.Get(
				Sequence.Get(
					DelayTime.Get(1f), 
					Call.Get(FlushIfDirty)
				)
			);
			flushCheckActionToken = flushCheckAction.token;
			flushCheckAction.Start(ActionManager.instance.gameObject);

			// Patches run on the freshly loaded data, before any gameplay can touch it.
			ApplyPatches();

			inventory = gameComponents.TryGet<PlayerInventory>();
			eventDispatcher = gameComponents.TryGet<IEventDispatcher>();

			// inventory and eventDispatcher are fetched before this call, so listeners may already
			// use methods that need them.
			DataUtils.SafeCall(onInitialized);
		}

		/// <summary>
		/// PatchingManager.Init looks this synchronizer up in gameComponents to reach data, so it
		/// must be registered there. If any patch changes data, ForceFlush saves it at once rather
		/// than waiting for the loop.
		/// </summary>
		protected void ApplyPatches()
		{
			PatchingManager patchingManager = new PatchingManager();
			patchingManager.Init(gameComponents);

			if (patchingManager.ApplyPatches())
			{
				ForceFlush();
			}
		}

		/// <summary>
		/// Resets the node counter so the SYNC_NODE_COUNT cycle starts again for each gameplay
		/// session.
		/// </summary>
		public void InitForGameplay()
		{
			bgManager = gameComponents.TryGet<UIBackgroundManager>();
			characterManager = gameComponents.TryGet<UICharacterManager>();
			gameplaySoundManager = gameComponents.TryGet<GameplaySoundsManager>();
			nodeSyncCounter = 0;

			// Each missing manager ends the method early, so none of the UI event handlers below
			// are registered. OnGameStateUpdated still null-checks each manager on its own.
			if (bgManager == null)
			{
				Debug.LogError("UIBackgroundManager not found for GameStateDataSynchronizer");
				return;
			}

			if (characterManager == null)
			{
				Debug.LogError("UICharacterManager not found for GameStateDataSynchronizer");
				return;
			}

			if (gameplaySoundManager == null)
			{
				Debug.LogError("Gameplay Sound Manager not found for GameStateDataSynchronizer");
				return;
			}

			// Each of these handlers writes into currentChapter, so they expect SetCurrentChapter
			// to have run. Clean unregisters the same set.
			eventDispatcher.Register("ENABLE_FRAME_EFFECT", OnEnableFrameEffect);
			eventDispatcher.Register("DISABLE_FRAME_EFFECT", OnDisableFrameEffect);
			eventDispatcher.Register("ENABLE_MULTI_DIALOG", OnEnableMultiDialogMode);
			eventDispatcher.Register("DISABLE_MULTI_DIALOG", OnDisableMultiDialogMode);
			eventDispatcher.Register("SHOW_MESSANGER", OnShowMessanger);
			eventDispatcher.Register("HIDE_MESSANGER", OnHideMessanger);
			eventDispatcher.Register("SHOW_CHIRRUP", OnShowChirrup);
			eventDispatcher.Register("HIDE_CHIRRUP", OnHideChirrup);
			eventDispatcher.Register("ENTER_CHARACTER", OnCharacterEnter);
		}

		/// <summary>
		/// A traverser that is already bound is detached first, so the handlers are never
		/// subscribed twice and a replaced traverser stops writing into the save.
		/// </summary>
		public void BindTraverser(StoriesTraverser traverser)
		{
			if (storiesTraverser != null)
			{
				UnbindTraverser(storiesTraverser);
			}

			storiesTraverser = traverser;

			storiesTraverser.onVariableValueChanged += OnVariableValueChanged;
			storiesTraverser.onGameStateUpdated += OnGameStateUpdated;
			storiesTraverser.onCheckpointReached += OnCheckpointReached;
			storiesTraverser.onCustomizationUpdated += OnCustomizationUpdated;
			storiesTraverser.onCustomizationNameUpdated += OnCustomizationNameUpdated;
			storiesTraverser.onTokensClaimed += OnTokenClaimed;
		}

		/// <summary>
		/// Copies the saved variable values of currentChapter into the traverser's variables. Both
		/// a current chapter and a bound traverser are required, otherwise the method only logs.
		/// </summary>
		public void FillVariablesWithChapterData()
		{
			if (currentChapter == null)
			{
				Debug.LogError("No chapter has been set as current! Filling variables aborted");
				return;
			}

			if (storiesTraverser == null)
			{
				Debug.LogError("No stories traverser has been bind! Filling variables aborted");
				return;
			}

			// Setting a variable raises onVariableValueChanged. With this flag set,
			// OnVariableValueChanged returns at once, so restoring does not rewrite the chapter or
			// mark data dirty.
			isVariableInitializationPhase = true;
			foreach (VariableGameStateData variableData in currentChapter.variables)
			{
				var variable = storiesTraverser.GetVariable(variableData.name) as ArticyVariable;

				if (variable == null)
				{
					Debug.LogError("Variable " + variableData.name + " not found in book defintion. It will be skipped");
					continue;
				}

				// A value stored as the literal text "null" is skipped and the variable keeps its
				// current value.
				if (variableData.value == "null")
				{
					Debug.LogError("Variable " + variableData.name + " value is null. It will be skipped");
					continue;
				}

				// Only Boolean and Integer variables are restored; any other type falls through
				// and is left unchanged.
				switch (variable.type)
				{
					case ArticyVariableType.Boolean:
						variable.SetBoolValue(bool.Parse(variableData.value));
						break;
					case ArticyVariableType.Integer:
						variable.SetIntValue(int.Parse(variableData.value));
						break;
				}
			}
			isVariableInitializationPhase = false;
		}

		/// <summary>
		/// Rewinds the current book to chapterId. For example, with chapters 1, 2, 3 and 4 stored
		/// and chapterId 2, chapters 3 and 4 are removed, chapter 2 is cleared and chapter 1 is
		/// kept.
		/// </summary>
		public void ClearProgressSinceChapter(int chapterId)
		{
			if (currentBook == null)
			{
				Debug.LogError("No book has been set as current! Clear Progress Since Chapter aborted");
				return;
			}

			// Removals are collected first and done in a second loop, because removing from a List
			// while a foreach enumerates it throws.
			List<ChapterGameStateData> chaptersToRemove = new List<ChapterGameStateData>();
			foreach (ChapterGameStateData chapter in currentBook.chapters)
			{
				if (chapter.chapterId > chapterId)
				{
					chaptersToRemove.Add(chapter);
				}
				else if (chapter.chapterId == chapterId)
				{
					chapter.ClearData();
				}
			}

			foreach (ChapterGameStateData chapter in chaptersToRemove)
			{
				currentBook.chapters.Remove(chapter);
			}

			// currentChapter is fetched again from the book, so it refers to the chapter entry
			// that is now stored there.
			currentChapter = currentBook.GetChapterData(chapterId, true, true);
			isDataDirty = true;
		}

		/// <summary>
		/// Does nothing unless traverser is the one currently bound, so passing a stale or null
		/// traverser cannot detach the active one.
		/// </summary>
		public void UnbindTraverser(StoriesTraverser traverser)
		{
			if (storiesTraverser == traverser && traverser != null)
			{
				storiesTraverser.onVariableValueChanged -= OnVariableValueChanged;
				storiesTraverser.onGameStateUpdated -= OnGameStateUpdated;
				storiesTraverser.onCheckpointReached -= OnCheckpointReached;
				storiesTraverser.onCustomizationUpdated -= OnCustomizationUpdated;
				storiesTraverser.onCustomizationNameUpdated -= OnCustomizationNameUpdated;
				storiesTraverser.onTokensClaimed -= OnTokenClaimed;

				storiesTraverser = null;
			}
		}

		public int GetCurrentAutoPlaySpeed()
		{
			return data.autoPlayData.autoPlaySpeedLevel;
		}

		public void SetAutoPlaySpeed(float value)
		{
			// Convert.ToInt32 rounds to the nearest integer, with halves going to the even number:
			// 2.6 gives 3, 2.5 gives 2, 3.5 gives 4.
			int intValue = Convert.ToInt32(value);

			data.autoPlayData.autoPlaySpeedLevel = intValue;
			isDataDirty = true;
			// Listeners receive the current enabled flag and the characters-per-second that
			// gameConfig maps to the new level.
			eventDispatcher.Dispatch(new AutoPlayEvent("AUTOPLAY_LEVEL_CHANGED", data.autoPlayData.autoPlayEnabled, gameConfig.GetAutoPlaySpeed(intValue).charactersPerSecond));
		}

		public void SetAutoPlayState(bool state)
		{
			data.autoPlayData.autoPlayEnabled = state;
			isDataDirty = true;
		}

		/// <summary>
		/// Marks data dirty so that FlushIfDirty writes even when nothing has changed since the
		/// last save, unless synchronization is disabled.
		/// </summary>
		public void ForceFlush()
		{
			isDataDirty = true;
			FlushIfDirty();
		}

		/// <summary>
		/// Serializes the whole PlayerGameStateData each time; nothing is saved incrementally.
		/// </summary>
		private void FlushIfDirty()
		{
			if (isDataDirty && !disableSynchronization)
			{
				string jsonData = JsonUtility.ToJson(data);

				SpilGames.Unity.Spil.Instance.SetPrivateGameState(jsonData);

				isDataDirty = false;
				// A write also restarts the node counter, so the next forced dirty mark from
				// OnGameStateUpdated comes SYNC_NODE_COUNT node updates after this save.
				nodeSyncCounter = 0;
			}
		}

		/// <summary>
		/// Both lookups create their entry when it is missing, so after this call currentBook and
		/// currentChapter are never null.
		/// </summary>
		public void SetCurrentChapter(string bookId, int chapterId)
		{
			currentBook = data.GetBook(bookId, true);
			currentBookConfig = gameConfig.GetBook(bookId);
			currentChapter = currentBook.GetChapterData(chapterId, true, true);

			// Stamps the chapter with the bundle timestamp of its content. ChapterPatch.IsNeeded
			// compares this contentVersion with a patch's version, so chapters played on newer
			// content are not patched.
			if (gameConfig.GetBook(bookId) != null && gameConfig.GetBook(bookId).GetChapterConfig(chapterId) != null)
			{
				currentChapter.contentVersion = gameConfig.GetBook(bookId).GetChapterConfig(chapterId).chapterBundle.bundleTimeStamp;
			}

			// A book is pinned the first time one of its chapters is opened; data ends up dirty in
			// every case.
			if (!currentBook.pinned)
			{
				currentBook.pinned = true;
				SetDirty();
			}

			SetDirty();
		}

		public void MarkChapterAsFinished()
		{
			if (currentChapter == null)
			{
				Debug.LogError("No chapter has been set as current! Filling variables aborted");
				return;
			}

			currentChapter.isFinished = true;
			isDataDirty = true;
		}

		public void SetDirty() {
			isDataDirty = true;
		}

		/// <summary>
		/// Mirrors a story variable into the chapter save as a string, and into customization slots
		/// when the variable is one of the book's clothes, hair or head variables.
		/// </summary>
		private void OnVariableValueChanged(ArticyVariable variable)
		{
			if (isVariableInitializationPhase) return;

			currentChapter.SetVariable(variable.name, variable.GetValueAsString());

			// Every customization entry is checked, so one variable shared by several entries
			// updates each of their slots.
			foreach (GameConfigCustomizationTypeData customization in currentBookConfig.customziationData)
			{
				if (customization.clothesVariable == variable.name)
				{
					currentChapter.SetCustomization(customization.character, customization.typeName, GameConfigCustomizationSlot.CLOTHES, variable.GetIntValue());
				}
				else if (customization.hairVariable == variable.name)
				{
					currentChapter.SetCustomization(customization.character, customization.typeName, GameConfigCustomizationSlot.HAIR, variable.GetIntValue());
				}
				else if (customization.headVariable == variable.name)
				{
					currentChapter.SetCustomization(customization.character, customization.typeName, GameConfigCustomizationSlot.HEAD, variable.GetIntValue());
				}
			}

			isDataDirty = true;
		}

		/// <summary>
		/// Tokens already in the book's collection are ignored, so each one is added to the
		/// inventory at most once per book.
		/// </summary>
		private void OnTokenClaimed(string token, string location)
		{
			if (currentBook.collectedTokens.Contains(token))
			{
				return;
			}

			// The inventory item id is the part before the last underscore: for example,
			// "dress_red_3" is added as "dress_red". A token with no underscore is rejected.
			int lastIndexOf_ = token.LastIndexOf('_');
			if (lastIndexOf_ < 0)
			{
				Debug.LogError("Invalid token name " + token);
				return;
			}

			eventDispatcher.Dispatch(new AchievementEvent("SNIPPET_TOKEN_UNLOCKED", currentBook, token));
			inventory.AddToken(token.Substring(0, lastIndexOf_), "Collection", "Choice Reward", location, string.Empty);
			currentBook.collectedTokens.Add(token);
			currentChapter.sessionTokens.Add(token);
		}

		/// <summary>
		/// Works in the opposite direction to OnVariableValueChanged: a UI customization choice is
		/// written back into the matching story variable, using the id from the book's item
		/// definition.
		/// </summary>
		private void OnCustomizationUpdated(string character, string customizationType, GameConfigCustomizationSlot customizationSlot, GameConfigCustomizationItem obj)
		{
			GameConfigBookDefinition bookDef = gameConfig.GetBook(currentBook.bookId);
			GameConfigCustomizationTypeData typeData = bookDef.GetCustomizationData(character, customizationType);
			
			if (typeData == null)
			{
				Debug.LogError("Can't find customization data for " + customizationType);
			}
			else
			{
				string variableName = string.Empty;
				switch(customizationSlot)
				{
					case GameConfigCustomizationSlot.CLOTHES:
						variableName = typeData.clothesVariable;
						break;
					
					case GameConfigCustomizationSlot.HEAD:
						variableName = typeData.headVariable;
						break;

					case GameConfigCustomizationSlot.HAIR:
						variableName = typeData.hairVariable;
						break;
					
					default:
						break;
				}

				if (string.IsNullOrEmpty(variableName))
				{
					Debug.LogError("No variable assigned for " + customizationType + " " + customizationSlot);
				}
				else
				{
					IVariable variable = storiesTraverser.GetVariable(variableName);
					if (variable != null)
					{
						variable.SetIntValue(bookDef.GetItemDefinition(character, customizationSlot, customizationType, obj.id).id);
					}
					else
					{
						Debug.LogError("Can't find variable " + variableName + " for customization");
					}
				}
			}

			// The chapter's customization is recorded with obj.id even when the variable lookup
			// above failed and was only logged.
			currentChapter.SetCustomization(character, customizationType, customizationSlot, obj.id);
		}

		private void OnCustomizationNameUpdated(string character, string customizationType, string name)
		{
			currentChapter.SetCustomizationName(character, customizationType, name);
		}


		/// <summary>
		/// Runs after each node change and takes a snapshot of the visible scene into
		/// currentChapter, so a reload can rebuild the background, speakers and music.
		/// </summary>
		private void OnGameStateUpdated()
		{
			currentChapter.currentNode = storiesTraverser.currentNode.id;
			// Progress is the share of the chapter already passed. For example, a chapter that
			// starts 200 nodes from its end, now at a node 50 from the end, gives 1 - 50/200 =
			// 0.75.
			currentChapter.chapterProgress = 1f - (float)storiesTraverser.currentNode.nodesUntilEnd / (float)storiesTraverser.bookData.GetCurrentChapter().nodesUntilEnd;

			if (bgManager != null)
			{
				if (bgManager.currentBackground != null)
				{
					currentChapter.bgState.currentBg = bgManager.currentBackground.id;
					currentChapter.bgState.bgPart = bgManager.currentBackground.bgPart;
					currentChapter.bgState.backgroundEffect = bgManager.currentBackground.currentEffect;
					currentChapter.bgState.bgEffectValue = bgManager.currentBackground.currentEffectValue;
					currentChapter.bgState.backgroundTransitionType = bgManager.currentBackground.entryTransition;
				}

				if (bgManager.currentSplitBackground != null)
				{
					currentChapter.splitBgState.currentBg = bgManager.currentSplitBackground.id;
					currentChapter.splitBgState.bgPart = bgManager.currentSplitBackground.bgPart;
					currentChapter.splitBgState.backgroundEffect = bgManager.currentSplitBackground.currentEffect;
					currentChapter.splitBgState.bgEffectValue = bgManager.currentSplitBackground.currentEffectValue;
				}
				else
				{
					// With no split background, the id is emptied but the other split-background
					// fields keep their last values.
					currentChapter.splitBgState.currentBg = string.Empty;
				}
			}

			if (characterManager != null)
			{
				// Speaker lists are rebuilt from scratch on every update, in the order middle,
				// left, right.
				if (currentChapter.currentSpeakers == null)
				{
					currentChapter.currentSpeakers = new List<CharacterGameStateData>();
				}
				else
				{
					currentChapter.currentSpeakers.Clear();
				}

				if (characterManager.middleCharacter != null)
				{
					// The middle speaker is saved as DEFAULT_LEFT when on MIDDLE_LEFT and as
					// DEFAULT_RIGHT otherwise; a player-type character on the left is saved as
					// PLAYER.
					currentChapter.currentSpeakers.Add(new CharacterGameStateData(characterManager.middleCharacter.id, characterManager.middleUICharacter.GetCurrentMood(), characterManager.middleUICharacter.GetCurrentAngleMood(), characterManager.middleCharacterSide == CharacterSide.MIDDLE_LEFT ? CharacterPosition.DEFAULT_LEFT : CharacterPosition.DEFAULT_RIGHT));
				}

				if (characterManager.leftCharacter != null)
				{
					currentChapter.currentSpeakers.Add(new CharacterGameStateData(characterManager.leftCharacter.id, characterManager.leftUICharacter.GetCurrentMood(), characterManager.leftUICharacter.GetCurrentAngleMood(), characterManager.leftCharacter.cType == CharacterType.PLAYER ? CharacterPosition.PLAYER : CharacterPosition.LEFT));
				}

				if (characterManager.rightCharacter != null)
				{
					currentChapter.currentSpeakers.Add(new CharacterGameStateData(characterManager.rightCharacter.id, characterManager.rightUICharacter.GetCurrentMood(), characterManager.rightUICharacter.GetCurrentAngleMood(), CharacterPosition.DEFAULT));
				}

				if (currentChapter.hiddenSpeakers == null)
				{
					currentChapter.hiddenSpeakers = new List<HiddenCharacterGameStateData>();
				}
				else
				{
					currentChapter.hiddenSpeakers.Clear();
				}

				if (characterManager.hiddenCharacterMiddle != null)
				{
					currentChapter.hiddenSpeakers.Add(new HiddenCharacterGameStateData(characterManager.hiddenCharacterMiddle.id, characterManager.hiddenCharacterMiddleSide));
				}

				if (characterManager.hiddenCharacterLeft != null)
				{
					currentChapter.hiddenSpeakers.Add(new HiddenCharacterGameStateData(characterManager.hiddenCharacterLeft.id, CharacterSide.LEFT));
				}

				if (characterManager.hiddenCharacterRight != null)
				{
					currentChapter.hiddenSpeakers.Add(new HiddenCharacterGameStateData(characterManager.hiddenCharacterRight.id, CharacterSide.RIGHT));
				}
			}

			if (gameplaySoundManager != null)
			{
				currentChapter.currentMusic = gameplaySoundManager.CurrentMusic;
			}

			// Counts node updates modulo SYNC_NODE_COUNT. With a count of 10, every 10th update
			// marks data dirty, so progress is saved at that interval even without other changes.
			nodeSyncCounter = (nodeSyncCounter + 1) % gameConfig.SYNC_NODE_COUNT;
			if (nodeSyncCounter == 0)
			{
				isDataDirty = true;
			}
		}

		public void PlaceBookmark()
		{
			// The bookmark is a copy of the current chapter, so later progress in currentChapter
			// does not alter it. It is written at once.
			currentBook.bookmark = new ChapterGameStateData(currentChapter);
			eventDispatcher.Dispatch("BOOKMARK_PLACED");
			isDataDirty = true;
			FlushIfDirty();
		}

		/// <summary>
		/// Updates the entry with this id if one exists, otherwise appends a new one, and saves at
		/// once.
		/// </summary>
		public void SaveAchievement(string achievementID, int progress)
		{
			AchievementGameStateData achievementData = data.achievementProgress.Find((a) => { return a.achievementID == achievementID; });

			if (achievementData != null)
			{
				achievementData.progress = progress;
			}
			else
			{
				achievementData = new AchievementGameStateData();
				achievementData.achievementID = achievementID;
				achievementData.progress = progress;

				data.achievementProgress.Add(achievementData);
			}

			isDataDirty = true;
			FlushIfDirty();
		}

		private void OnCheckpointReached()
		{
			currentChapter.checkpointsPassed++;
			isDataDirty = true;
		}

		public void OnLoginCompleted()
		{
			data.loginCount++;
			isDataDirty = true;
			FlushIfDirty();
		}

		public void SaveAutomaticSocial()
		{
			data.wasAutomaticSocialLogin = true;
			isDataDirty = true;
			FlushIfDirty();
		}

		public void Clean()
		{
			// Pending changes are written before the handlers are detached.
			FlushIfDirty();
			UnbindTraverser(storiesTraverser);
			eventDispatcher.Unregister("ENABLE_FRAME_EFFECT", OnEnableFrameEffect);
			eventDispatcher.Unregister("DISABLE_FRAME_EFFECT", OnDisableFrameEffect);
			eventDispatcher.Unregister("ENABLE_MULTI_DIALOG", OnEnableMultiDialogMode);
			eventDispatcher.Unregister("DISABLE_MULTI_DIALOG", OnDisableMultiDialogMode);
			eventDispatcher.Unregister("SHOW_MESSANGER", OnShowMessanger);
			eventDispatcher.Unregister("HIDE_MESSANGER", OnHideMessanger);
			eventDispatcher.Unregister("SHOW_CHIRRUP", OnShowChirrup);
			eventDispatcher.Unregister("HIDE_CHIRRUP", OnHideChirrup);
			eventDispatcher.Unregister("ENTER_CHARACTER", OnCharacterEnter);

			// With these two cleared, OnGameStateUpdated skips the background and speaker snapshot
			// until InitForGameplay runs again.
			bgManager = null;
			characterManager = null;
		}

		private void OnCharacterEnter(Event obj)
		{
			CharacterEvent characterEvent = obj as CharacterEvent;

			if (!string.IsNullOrEmpty(characterEvent.character.characterTokenID))
			{
				// Data is marked dirty only when MarkCharacterAsMet returns true; characters
				// without a token id are ignored.
				if(currentBook.MarkCharacterAsMet(characterEvent.character.characterTokenID))
				{
					SetDirty();
				}
			}
		}

		private void OnHideMessanger(Event obj)
		{
			currentChapter.messangerId = string.Empty;
			SetDirty();
		}

		private void OnShowMessanger(Event obj)
		{
			MessangerModeEvent messangerEvent = obj as MessangerModeEvent;

			currentChapter.messangerId = messangerEvent.character == null ? USER_UNSET : messangerEvent.character.id;
			SetDirty();
		}

		private void OnHideChirrup(Event obj)
		{
			currentChapter.chirrupId = string.Empty;
			SetDirty();
		}

		private void OnShowChirrup(Event obj)
		{
			ChirrupModeEvent chirrupEvent = obj as ChirrupModeEvent;

			currentChapter.chirrupId = chirrupEvent.character == null ? USER_UNSET : chirrupEvent.character.id;
			SetDirty();
		}

		private void OnDisableFrameEffect(Event obj)
		{
			FramedCharacterEffectEvent frameEvent = obj as FramedCharacterEffectEvent;

			// Each side changes only when the event covers it and its flag actually differs, so
			// repeated events do not mark data dirty.
			if (frameEvent.affectLeftCharacter && currentChapter.framedEffectLeft)
			{
				currentChapter.framedEffectLeft = false;
				SetDirty();
			}

			if (frameEvent.affectRightCharacter && currentChapter.framedEffectRight)
			{
				currentChapter.framedEffectRight = false;
				SetDirty();
			}
		}

		private void OnEnableFrameEffect(Event obj)
		{
			FramedCharacterEffectEvent frameEvent = obj as FramedCharacterEffectEvent;

			if (frameEvent.affectLeftCharacter && !currentChapter.framedEffectLeft)
			{
				currentChapter.framedEffectLeft = true;
				SetDirty();
			}

			if (frameEvent.affectRightCharacter && !currentChapter.framedEffectRight)
			{
				currentChapter.framedEffectRight = true;
				SetDirty();
			}
		}

		public void SetSnippetPopupShown(bool value)
		{
			if (data.snippetPopupShown != value)
			{
				data.snippetPopupShown = value;
				SetDirty();
			}
		}

		private void OnDisableMultiDialogMode(Event obj)
		{
			if (currentChapter.isMultiDialogMode)
			{
				currentChapter.isMultiDialogMode = false;
				SetDirty();
			}
		}

		private void OnEnableMultiDialogMode(Event obj)
		{
			if (!currentChapter.isMultiDialogMode)
			{
				currentChapter.isMultiDialogMode = true;
				SetDirty();
			}
		}

		public bool ShouldDisplayAccountManage()
		{
			// True when loginCount is a multiple of LOGIN_COUNT_FB_CONNECT_POPUP: with 5, counts
			// 5, 10 and 15 give true, and so does 0.
			return data.loginCount == gameConfig.LOGIN_COUNT_FB_CONNECT_POPUP || data.loginCount % gameConfig.LOGIN_COUNT_FB_CONNECT_POPUP == 0;
		}
	}
}
