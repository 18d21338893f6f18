/*
 * Loads and prepares the asset bundles a gameplay chapter needs, then initializes the story
 * traverser and finishes the scene. StartInitialization gathers shared components, swaps in a
 * cloned sound list that OnDisable later undoes, and waits for SDK setup or a login before
 * LoadBundles runs. Bundles not yet loaded go to a load queue and loaded ones to a process queue;
 * ProcessNextBundle and LoadNextBundle call each other until both are drained, with PrepeareData
 * handing each bundle to the content provider. After the first processed bundle, InitalizeBook
 * parses the book JSON and queues the sound bundles it names, and once nothing is left to load
 * InitializeWithData validates the chapter and calls Finish. Update reports weighted progress all
 * along, and every failure path ends in AbortInit.
 */
namespace Stories
{

	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	using GarraVel;
	using GarraVel.AssetBundles;
	using GarraVel.Equations;
	using GarraVel.SFX;

	using AppTemplateMaxi;

	public class GameplayStateInitializer : SceneInitializer
	{
		/// <summary>
		/// Copied into BasicComponentsInitializer only on the paths that still wait for SDK setup
		/// or a login.
		/// </summary>
		public bool recreateBundleConfigFromGameConfig = true;
		public ComponentsProvider componentsProvider;

		/// <summary>
		/// The debug fields take effect when no GAMEPLAY_DATA was stored before this scene;
		/// debugBook then replaces the chapter JSON bundle as the book text.
		/// </summary>
		public TextAsset debugBook;
		public string debugBookName;
		public int debugChapter;
		public string debugVariant = string.Empty;
		/// <summary>
		/// When set on a direct start, every zero-valued chapter flag except debugChapter's is set
		/// to 1 in InitializeWithData.
		/// </summary>
		public bool fakeMissingChoices = true;

		public string nodeToJump = string.Empty;

		public bool restartChapter;

		public bool disableSynchronization;

		protected IAssetBundleManager assetBundleManager;
		protected StateMachine stateMachine;
		protected AssetBundleNamesProvider assetBundleNames;
		protected PopupManager popupManager;
		protected PopupFactory popupFactory;
		protected SoundManager soundManager;

		/// <summary>
		/// Reaching zero in LoadNextBundle is what triggers InitializeWithData; each finished or
		/// already-loaded bundle decrements it.
		/// </summary>
		protected int bundlesToLoad;
		protected int processedBundles;
		/// <summary>
		/// processedBundles over bundlesToProcess, plus the fraction of the bundle in progress,
		/// gives the init share of progress in Update.
		/// </summary>
		protected int bundlesToProcess;
		protected float currentProcessProgress;

		protected List<string> bundleList;
		protected List<string> bundlesLoadQueue = new List<string>();
		protected List<IAssetBundle> bundlesProcessQueue = new List<IAssetBundle>();
		/// <summary>
		/// Keyed by remapped bundle name, true when that version is already in Unity's cache;
		/// filled once in InitTraverser.
		/// </summary>
		protected Dictionary<string, bool> bundlesCacheDict = new Dictionary<string, bool>();
		/// <summary>
		/// Operations whose loading was started; Update reads their download progress.
		/// </summary>
		protected List<AssetBundleOperation> loadedBundles = new List<AssetBundleOperation>();

		protected SoundList cachedSoundList;

		protected long totalBytesToLoad = 0;
		protected long totalBytesToDownload = 0;

		protected bool updateProgress = true;
		protected bool isDirectSceneStart;

		/// <summary>
		/// Normalized in Awake, so only their ratios matter; defaults 9, 1 and 1 sum to 11 and give
		/// factors of about 0.818, 0.091 and 0.091.
		/// </summary>
		public float loadingBundlesProgressWeight = 9;
		public float initializingBundlesProgressWeight = 1;
		public float loadingChapterJsonBundleProgressWeight = 1;

		protected float loadingProgressFactor;
		protected float initProgressFactor;
		protected float chapterJsonFactor;

		protected GameplayLoadedAssetsProvider contentProvider;
		protected bool traverserInited;
		/// <summary>
		/// Size of the chapter JSON bundle, kept out of totalBytesToLoad so it fills only the
		/// chapterJsonFactor share.
		/// </summary>
		protected long chapterJsonBytes;
		/// <summary>
		/// The last load started before the traverser is initialized; Update treats its download as
		/// the chapter JSON one.
		/// </summary>
		protected AssetBundleOperation jsonLoadOperation;

		public void Awake()
		{
			Debug.Log("Scene Initializer Awake!");
			var weightSum = loadingBundlesProgressWeight + initializingBundlesProgressWeight + loadingChapterJsonBundleProgressWeight;
			loadingProgressFactor = loadingBundlesProgressWeight / weightSum;
			initProgressFactor = initializingBundlesProgressWeight / weightSum;
			chapterJsonFactor = loadingChapterJsonBundleProgressWeight / weightSum;
		}

		public override void StartInitialization()
		{
			IEventDispatcher eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();

			stateMachine = componentsProvider.components.TryGet<StateMachine>();
			assetBundleNames = componentsProvider.components.TryGet<AssetBundleNamesProvider>();
			popupManager = componentsProvider.components.TryGet<PopupManager>();
			popupFactory = componentsProvider.components.TryGet<PopupFactory>();
			soundManager = componentsProvider.components.TryGet<SoundManager>();

			//backup the sound list.
			SoundList clonedList = CacheAndCloneSoundList(soundManager);

			//register loaded content provide to contain sound list
			contentProvider = new GameplayLoadedAssetsProvider(soundManager.soundList);
			// The provider gets the clone the sound manager now holds, not the cached original.
			componentsProvider.components.Register(contentProvider);

			// Three paths: wait for the SDK event, log in first on a direct start, or load bundles
			// at once.
			isDirectSceneStart = IsDirectSceneStart();
			if (!BasicComponentsInitializer.spilSDKInitialized)
			{
				BasicComponentsInitializer.recreateBundleConfigFromGameConfig = recreateBundleConfigFromGameConfig;
				BasicComponentsInitializer.onSpilSDKInitialized += OnSpilSDKInitialized;
			}
			else if (isDirectSceneStart)
			{
				BasicComponentsInitializer.recreateBundleConfigFromGameConfig = recreateBundleConfigFromGameConfig;
				FBLogin();
			} else {
				LoadBundles();
			}
		}

		/// <summary>
		/// Keeps the original list for OnDisable, installs an instantiated copy with a rebuilt
		/// lookup, and returns that copy.
		/// </summary>
		protected SoundList CacheAndCloneSoundList(SoundManager soundManager)
		{
			cachedSoundList = soundManager.soundList;

			var clone = Object.Instantiate(soundManager.soundList);
			clone.UpdateLookupList();

			soundManager.soundList = clone;

			return clone;
		}

		protected void OnSpilSDKInitialized()
		{
			// Unsubscribes so the handler runs only once.
			BasicComponentsInitializer.onSpilSDKInitialized -= OnSpilSDKInitialized;

			if (isDirectSceneStart)
			{
				FBLogin();
			}
			else
			{
				LoadBundles();
			}
		}

		protected bool IsDirectSceneStart()
		{
			// A direct start means no earlier state stored GAMEPLAY_DATA.
			return stateMachine.GetObject<GameplayStateData>("GAMEPLAY_DATA") == null;
		}

		private void FBLogin()
		{
			var loginCommand = new LoginProcessCommand(
				componentsProvider.components);
			// The login result is ignored; bundles load either way.
			loginCommand.onLoginCompleted += (bool isFBLogin) =>
			{
				LoadBundles();
			};
			loginCommand.Execute();
		}

		protected void LoadBundles()
		{
			// Resolved lazily because LoadBundles can run again through the delayed retry.
			if (assetBundleManager == null)
			{
				assetBundleManager = componentsProvider.components.TryGet<IAssetBundleManager>();
			}

			// Queues and provider are reset so a retry starts from a clean slate.
			loadedBundles.Clear();
			bundlesLoadQueue.Clear();
			bundlesProcessQueue.Clear();

			contentProvider.Clean();

			try
			{
				if (assetBundleManager.IsInitialized)
				{
					Debug.Log(Time.time + ": LOADING ASSETS STARTED:");

					var data = stateMachine.GetObject<GameplayStateData>("GAMEPLAY_DATA");
					if (data == null)
					{
						// On a direct start the gameplay data is built from the debug fields.
						data = DirectSceneStartInit();
					}
					bundleList = assetBundleNames.GetBundlesForBook(data.bookId, data.chapter);

					bundlesToProcess = bundleList.Count;
					bundlesToLoad = 0;

					foreach (var bundle in bundleList)
					{
						// A bundle whose last path segment starts with "c_" or "sc_" is taken as
						// chapter JSON, for example "books/x/c_3" gives "c_3".
						string[] pathSplit = bundle.Split('/');
						var isBookJson = pathSplit[pathSplit.Length - 1].StartsWith("c_")
							|| pathSplit[pathSplit.Length - 1].StartsWith("sc_");
						// The debug book replaces this bundle, so it is neither loaded nor counted
						// for processing.
						if (isBookJson && debugBook != null && isDirectSceneStart)
						{
							bundlesToProcess--;
							continue;
						}

						if (!assetBundleManager.IsBundleLoaded(bundle))
						{
							UnityEngine.Debug.LogWarning("LOADED BUNDLE: " + bundle);
							bundlesLoadQueue.Add(bundle);

							// Chapter JSON bytes are tracked apart from the other bundles; with
							// several such bundles the last one's size wins.
							if (!isBookJson)
							{
								totalBytesToLoad += assetBundleManager.config
									.GetConfigEntry(assetBundleManager.GetRemapedBundleNameWithVariant(bundle))
									.fileSize;
							}
							else
							{
								chapterJsonBytes = assetBundleManager.config
									.GetConfigEntry(assetBundleManager.GetRemapedBundleNameWithVariant(bundle))
									.fileSize;
							}

							bundlesToLoad++;
						}
						else
						{
							UnityEngine.Debug.LogWarning("ADD TO PROCESS QUEUE BUNDLE: " + bundle);
							bundlesProcessQueue.Add(assetBundleManager.GetLoadedBundleByName(bundle));
						}
					}

					// With a debug book the traverser starts at once, before any bundle is loaded;
					// InitTraverser then resumes the queues.
					if (debugBook != null && isDirectSceneStart)
					{
						InitalizeBook();
					}
					else
						if (bundlesProcessQueue.Count > 0)
						{
							// Bundles that are already loaded are processed first;
							// ProcessNextBundle falls through to loading when its queue is empty.
							ProcessNextBundle();
						}
						else
						{
							LoadNextBundle();
						}
				} else {
					// Polls every 0.1 seconds until the bundle manager is initialized.
					Delayed.Call(0.1f, LoadBundles);
				}
			}
			catch (System.Exception e)
			{
				// Any exception is recorded as a custom crash report and then shown to the user
				// through AbortInit.
				Fabric.Crashlytics.Crashlytics.RecordCustomException("AssetBundleLoadingException",
					e.Message, e.StackTrace);
				AbortInit(e.Message, e.StackTrace);
			}
		}

		protected void ProcessNextBundle()
		{
			// An empty process queue hands control to the loading step.
			if (bundlesProcessQueue.Count == 0)
			{
				LoadNextBundle();
				return;
			}

			try
			{
				StartCoroutine(PrepeareData(bundlesProcessQueue.Pop()));
			}
			catch (System.Exception e)
			{
				Fabric.Crashlytics.Crashlytics.RecordCustomException("AssetBundleLoadingException",
					e.Message, e.StackTrace);
				AbortInit(e.Message, e.StackTrace);
			}
		}

		protected void LoadNextBundle()
		{
			// With nothing left to load, the chain ends by initializing gameplay data.
			if (bundlesToLoad == 0)
			{
				try
				{
					InitializeWithData();
				} catch (System.Exception e) {
					Fabric.Crashlytics.Crashlytics.RecordCustomException("AssetBundleLoadingException",
						e.Message, e.StackTrace);
					AbortInit(e.Message, e.StackTrace);
				}

				return;
			}

			string bundle = bundlesLoadQueue.PopFirst();

			if (!assetBundleManager.IsBundleLoaded(bundle))
			{
				// The holder lets the callbacks reach the operation that LoadBundle returns, since
				// the lambdas are created before that value is assigned; each checks it exists
				// before destroying it.
				Set<AssetBundleOperation> operationRef = new Set<AssetBundleOperation>(null);
				operationRef.o1 = assetBundleManager.LoadBundle(
					bundle,
					obj => {
							OnBundleLoaded(obj);

							if (operationRef.o1)
							{
								operationRef.o1.Destroy();
							}
					},
					obj => {
							OnBundleLoadedFail(obj);
							assetBundleManager.UnloadBundle(bundle, true);

							if (operationRef.o1)
							{
								operationRef.o1.Destroy();
							}
					},
					GetDepEnum.ALL,
					true,
					null);
				loadedBundles.Add(operationRef.o1);

				// Before the traverser is initialized, the queue holds the book bundles, so the
				// operation is kept as the chapter JSON one for progress.
				if(!traverserInited) {
					jsonLoadOperation = operationRef.o1;
				}
			}
			else
			{
				// A bundle that became loaded in the meantime is only counted off and is not
				// queued for processing.
				bundlesToLoad--;
				LoadNextBundle();
			}
		}

		protected void InitalizeBook()
		{
			// The Zallezo request runs alongside traverser setup; its callback only reports 5%
			// progress.
			RequestZallezoKey(() =>
			{
				if (onProgress != null)
				{
					onProgress(0.05f, 0, 0);
				}
			});

			InitTraverser();
		}

		/// <summary>
		/// Requests the Zallezo group of the current book, for the "en" language only.
		/// </summary>
		protected void RequestZallezoKey(System.Action onComplete)
		{
			GameplayStateData gameplayData = stateMachine.GetObject<GameplayStateData>("GAMEPLAY_DATA");
			List<string> appGroupsToRequest = new List<string> { gameplayData.bookId };
			List<string> appLanguagesToRequest = new List<string> { "en" };
			BranoVex.Unity.Zallezo.Update(appGroupsToRequest, appLanguagesToRequest, status =>
			{
				Debug.Log("Updated Zallezo group for: " + gameplayData.bookId + " status - " + status);

				if (onComplete != null)
				{
					onComplete();
				}
			});

		}

		protected void InitTraverser()
		{
			ArticyTraverser traverser = componentsProvider.components.TryGet<ArticyTraverser>();

			string bookText = (isDirectSceneStart && debugBook != null) ? debugBook.text : contentProvider.GetBookJson();

			if (bookText == null)
			{
				Debug.LogError("No Book JSON found among loaded data!");
				AbortInit("No Book JSON found among loaded data!", string.Empty);
				return;
			}
			GameplayStateData data = stateMachine.GetObject<GameplayStateData>("GAMEPLAY_DATA");
			Debug.Log(Time.time + ": INIT TRAVERSER:");
			traverser.Init(bookText);
			// Only a direct start uses debugVariant; otherwise the variant is an empty string.
			traverser.SetCurrentVariant(data.chapter, !isDirectSceneStart ? string.Empty : debugVariant);
			traverser.FillProgressData(data.chapter);

			List<string> soundBundles = assetBundleNames.GetBundlesForSounds(traverser.bookData.soundList);
			bundlesToProcess += bundleList.Count;

			// Sound bundles listed by the book are split the same way as the book bundles:
			// unloaded ones are sized and queued for loading, loaded ones go straight to
			// processing.
			foreach (var soundBundle in soundBundles)
			{
				if (!assetBundleManager.IsBundleLoaded(soundBundle))
				{
					bundlesLoadQueue.Add(soundBundle);
					totalBytesToLoad += assetBundleManager.config
						.GetConfigEntry(assetBundleManager.GetRemapedBundleNameWithVariant(soundBundle))
						.fileSize;

					bundlesToLoad++;
				}
				else
				{
					bundlesProcessQueue.Add(assetBundleManager.GetLoadedBundleByName(soundBundle));
				}
			}

			bundleList.AddRange(soundBundles);

			// From here on no operation is taken as the chapter JSON one, and Update adds the
			// chapter and init shares.
			traverserInited = true;

			// A queued bundle counts toward the download total when its version, keyed as remapped
			// name plus "_" plus build timestamp with the manifest hash, is not in Unity's cache.
			foreach (var bundle in bundlesLoadQueue)
			{
				string remapedBundle = assetBundleManager.GetRemapedBundleNameWithVariant(bundle);
				if (!UnityEngine.Caching.IsVersionCached (remapedBundle + "_" + 
					assetBundleManager.config.GetConfigEntry (remapedBundle).buildTimeStamp, 
					assetBundleManager.manifest.GetAssetBundleHash (remapedBundle))) {

					bundlesCacheDict.Add (remapedBundle, false);
					totalBytesToDownload += assetBundleManager.config
						.GetConfigEntry (remapedBundle).fileSize;
				} else {
					bundlesCacheDict.Add (remapedBundle, true);
				}
			}

			ProcessNextBundle();
		}

		/// <summary>
		/// Runs after all bundles are loaded; registers the premium choices provider before the
		/// traverser initializes its premium support.
		/// </summary>
		protected void InitializeWithData()
		{
			StoriesTraverser storiesTraverser = componentsProvider.components.TryGet<StoriesTraverser>();
			GameplayStateData data = stateMachine.GetObject<GameplayStateData>("GAMEPLAY_DATA");

			PremiumChoicesProvider premiumChoicesProvider = new PremiumChoicesProvider();
			premiumChoicesProvider.Init(componentsProvider.components);
			componentsProvider.Register(premiumChoicesProvider);

			storiesTraverser.InitializePremiumProvider();

			GameStateDataSynchronizer syncManager = componentsProvider.components.Get<GameStateDataSynchronizer>();
			// Sets each integer variable named "C" plus three digits and still 0 to 1, except the
			// one for debugChapter; "C002" parses to 2, so it stays 0 when debugChapter is 2. A
			// name shorter than four characters makes Substring throw, which LoadNextBundle's
			// catch turns into AbortInit.
			if (syncManager.data.unlockAllChapters || (fakeMissingChoices && isDirectSceneStart))
			{
				foreach (var kvp in storiesTraverser.bookData.variables)
				{
					if (kvp.Value.name.StartsWith("C") && kvp.Value.type == ArticyVariableType.Integer &&
						kvp.Value.intValue == 0)
					{
						string cNumPartOfVarName = kvp.Value.name.Substring(1, 3);
						int test;
						if (int.TryParse(cNumPartOfVarName, out test))
						{
							if (test != debugChapter)
							{
								kvp.Value.intValue = 1;
							}
						}
					}
				}
			}

			// A chapter the book does not contain aborts initialization before Finish.
			var chapterValidated = storiesTraverser.ValidateCurrentChapter();
			if(!chapterValidated) {
				string errMessage = "Chapter " + data.chapter + " not found in book " + data.bookId;
				Debug.LogError(errMessage);
				AbortInit(errMessage, string.Empty);
				return;
			}
			
			if (data != null)
			{
				GameConfig gameConfig = componentsProvider.components.TryGet<GameConfig>();
				GameConfigBookDefinition bookDef = gameConfig.GetBook(data.bookId);
				GameplayLoadedAssetsProvider assetProvider = componentsProvider.components.TryGet <GameplayLoadedAssetsProvider>();
				if (bookDef.HaveContextualCurrency())
				{
					string contextualCurrency = bookDef.contextualCurrency;
					IVariable currencyInGameDefinition = storiesTraverser.GetVariable(contextualCurrency);
					int starCountForGame = currencyInGameDefinition.GetIntValue();

					var iconTexture = assetProvider.GetObject<Texture2D>("contextualCurrencyIconGameplay");
					// The sprite covers the whole texture with a centered pivot at 100 pixels per
					// unit.
					var iconSprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
					
					storiesTraverser.InitializeContextualCurrency(currencyInGameDefinition, iconSprite);
				}

			}

			Debug.Log(Time.time + ": TRAVERSER INITED");
			if (onProgress != null)
			{
				onProgress(1.0f, 0, 0);
			}

			// Finish runs 0.1 seconds later, and only if this component has not been destroyed by
			// then.
			Delayed.Call(
				0.1f,
				() =>
				{
					if (this)
					{
						Finish();
					}
				});
		}

		/// <summary>
		/// Each frame, progress is the chapter JSON download fraction times chapterJsonFactor (the
		/// full factor when its size is unknown), plus, once the traverser is initialized, the
		/// other downloads' fraction times loadingProgressFactor and the processing fraction times
		/// initProgressFactor. With default weights, half the chapter JSON downloaded gives about
		/// 0.045. The sum is capped at 0.99 so that only InitializeWithData reports 1.0.
		/// </summary>
		protected void Update() {
			if (!updateProgress) {
				return;
			}
			
			var downloadedJsonBytes = 0f;
			var downloadedBytes = 0f;
			var notCachedBytes = totalBytesToLoad;
			var downloadedChapterJsonBytes= 0f;

			foreach (var operation in loadedBundles) {
				// Only download operations contribute bytes; other operations are skipped.
				if (operation is AssetBundleDownloadOperation) {
					if(operation == jsonLoadOperation) {
						downloadedChapterJsonBytes += ((AssetBundleDownloadOperation)operation).GetDownloadProgress() * assetBundleManager.config.GetConfigEntry(assetBundleManager.GetRemapedBundleNameWithVariant(operation.bundleName)).fileSize;
					} else {
						downloadedBytes += ((AssetBundleDownloadOperation)operation).GetDownloadProgress() * assetBundleManager.config.GetConfigEntry(assetBundleManager.GetRemapedBundleNameWithVariant(operation.bundleName)).fileSize;
					}

					//not cached bundles
					if (!bundlesCacheDict.ContainsKey(operation.bundleName)
						|| bundlesCacheDict.ContainsKey(operation.bundleName) && !bundlesCacheDict[operation.bundleName])
					{
						downloadedJsonBytes += ((AssetBundleDownloadOperation)operation).GetDownloadProgress() * assetBundleManager.config.GetConfigEntry(assetBundleManager.GetRemapedBundleNameWithVariant(operation.bundleName)).fileSize;
					}
				}
			}

			if (onProgress != null) {
				var bundlesProgress = chapterJsonBytes <= 0 ? chapterJsonFactor : downloadedChapterJsonBytes/chapterJsonBytes * chapterJsonFactor;
				var chaptersProgress = 0f;
				var initProgress = 0f;
				if(traverserInited) {
					chaptersProgress = totalBytesToLoad <= 0 ? loadingProgressFactor : downloadedBytes/totalBytesToLoad * loadingProgressFactor;
					initProgress = (processedBundles + currentProcessProgress) / bundlesToProcess * initProgressFactor;
				}

				onProgress(Mathf.Min((bundlesProgress + chaptersProgress + initProgress), 0.99f),
					DataUtils.SafeToLong(downloadedJsonBytes, 0) - chapterJsonBytes,
					totalBytesToDownload);
			}
		}

		/// <summary>
		/// Stores gameplay data built from the debug fields and, when asked, turns off state
		/// synchronization.
		/// </summary>
		public GameplayStateData DirectSceneStartInit()
		{
			GameplayStateData data = new GameplayStateData(debugBookName, debugChapter, restartChapter);
			stateMachine.StoreValue("GAMEPLAY_DATA", data);

			if (disableSynchronization)
			{
				GameStateDataSynchronizer syncManager = componentsProvider.components.Get<GameStateDataSynchronizer>();
				syncManager.disableSynchronization = true;
			}

			return data;
		}

		private void OnBundleLoadedFail(string err)
		{
			Debug.LogError("Error loading bundle! " + err);
			AbortInit(err, string.Empty);
		}

		/// <summary>
		/// A finished load is counted off and queued for processing, which continues the chain.
		/// </summary>
		private void OnBundleLoaded(IAssetBundle ab)
		{
			Debug.Log("Bundle " + ab.name + " loaded.");
			bundlesToLoad--;
			bundlesProcessQueue.Add(ab);
			ProcessNextBundle();
		}

		/// <summary>
		/// Waits 0.05 seconds, adds the bundle to the content provider while forwarding its
		/// progress, unloads the bundle, and then starts the traverser if that has not happened yet
		/// or moves on to the next bundle.
		/// </summary>
		protected IEnumerator PrepeareData(IAssetBundle ab)
		{
			yield return new WaitForSeconds(0.05f);
			
			Debug.Log(Time.time + ": PARSING BUNDLE STARTED:");
			IAssetBundle assetBundle = ab;
			if (assetBundle == null)
			{
				Debug.LogError("Can't reftrieve a loaded bundle! (" + ab.name + ")");
				AbortInit("Can't reftrieve a loaded bundle! (" + ab.name + ")", string.Empty);
				yield break;
			}

			currentProcessProgress = 0f;
			// The handler is attached only for this bundle's AddBundle, so currentProcessProgress
			// tracks one bundle at a time.
			contentProvider.onProgress += OnInitProgress;
			yield return contentProvider.AddBundle(ab);
            processedBundles++;
			contentProvider.onProgress -= OnInitProgress;
			currentProcessProgress = 0f;
			Debug.Log(Time.time + ": UNLOADING BUNDLES STARTED:");
			yield return new WaitForSeconds(0.05f);
			assetBundleManager.UnloadBundle(assetBundle.name, false);
			if (!traverserInited)
			{
				InitalizeBook();
			} else {
				ProcessNextBundle();
			}
		}

		private void OnInitProgress(float initPogress)
		{
			currentProcessProgress = initPogress;
		}

		/// <summary>
		/// Unregisters the content provider and shows the chapter load error popup. During a
		/// LoadNextSceneState the popup manager is moved under its loading screen, and closing the
		/// popup stores chapter viewer data with chapter -1 and performs that state's onFail
		/// transition.
		/// </summary>
		protected void AbortInit(string err, string stack)
		{
			if (contentProvider != null)
			{
				componentsProvider.components.Unregister(contentProvider);
			}

			ErrorLoadingChapterPopup popup = popupFactory.Create(StoriesPopups.ChapterLoadErrorPopup.ToString()) as ErrorLoadingChapterPopup;

			if (stateMachine.CurrentState is LoadNextSceneState)
			{
				popupManager.transform.SetParent((stateMachine.CurrentState as LoadNextSceneState).loadingScreen.transform, true);
			}

			popup.onClosed += (target) =>
			{
				if (stateMachine.CurrentState is LoadNextSceneState)
				{
					GameplayStateData data = stateMachine.GetObject<GameplayStateData>("GAMEPLAY_DATA");

					ChapterViewerStateData nextData = new ChapterViewerStateData(data.bookId, -1);
					stateMachine.StoreValue("CHAPTER_VIEWER_DATA", nextData);
					(stateMachine.CurrentState as LoadNextSceneState).onFail.Perform();
				}
			};
			Debug.LogError(err + "\n" + stack);
			popup.Init(err);
			popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
		}

		/// <summary>
		/// Puts back the original sound list replaced by the clone at start.
		/// </summary>
		private void OnDisable()
		{
			//restore cached sound list
			if (cachedSoundList != null)
			{
				soundManager.soundList = cachedSoundList;
			}
		}
	}
}
