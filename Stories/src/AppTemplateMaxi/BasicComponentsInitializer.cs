/*
 * Startup bootstrap for the Stories app. It registers each missing service in the shared
 * GameComponents registry, subscribes to Spil SDK callbacks, and then waits for those callbacks in
 * whatever order they arrive. Each callback sets its own static readiness flag, usually
 * unsubscribes itself, and calls CheckSDKInitFinish, which runs the post-login setup once config,
 * privacy status, user data, server time and IAP packages are all in and no error popup is open.
 * SDK errors, asset bundle errors and caught exceptions all go to AbortInit, which shows one error
 * popup; closing it calls Initialize again with resetSDK set. All state is static, so the
 * callbacks depend on the references Initialize stores.
 */
using UnityEngine;
using System;

using GarraVel;
using GarraVel.AssetBundles;
using GarraVel.Debugging;
using Stories;
using BranoVex.Unity;
using SpilGames.Unity;
using SpilGames.Unity.Base;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Base.Implementations.Tracking;
using SpilGames.Unity.Json;
using System.Runtime.CompilerServices;

namespace AppTemplateMaxi
{
  public static class BasicComponentsInitializer
  {
    /// <summary>
    /// Raised once by CheckSDKInitFinish after every readiness condition holds; it is null-checked,
    /// so having no subscriber is allowed.
    /// </summary>
    public static Action onSpilSDKInitialized;
    /// <summary>
    /// Raised by OnPrivaycPolicyStatusChanged after the privacy flag is set and before server time
    /// is requested.
    /// </summary>
    public static Action onPrivacyPolicyStatus;

    /// <summary>
    /// Both sides of a user data merge conflict are held here between the conflict dialog and the
    /// user's choice in OnUserDataHandleMerge, which reads them to build the merge payload.
    /// </summary>
    private static MergeConflictData localData;
    private static MergeConflictData remoteData;

    /// <summary>
    /// Use for testing only.
    /// </summary>
    public static bool recreateBundleConfigFromGameConfig = false;

    /// <summary>
    /// Set to true only by CheckSDKInitFinish when its gate passes, and cleared by Initialize when
    /// resetSDK is true. While it is true, Initialize skips subscribing the SDK callbacks.
    /// </summary>
    public static bool spilSDKInitialized { get; private set; }
    /// <summary>
    /// Readiness flags, each set by its own callback. The final gate in CheckSDKInitFinish reads
    /// config, privacy, user data, server time and IAP. The game data flag only gates inventory and
    /// wallet setup, and the package flag gates IAPManager setup.
    /// </summary>
    static bool spilSDKConfigUpdated = false;
    static bool spilSDKUserDataAvailable = false;
    static bool spilSDKPrivaycPolicyStatus = false;
    static bool spilSDKGameDataAvailable = false;
    static bool spilSDKPackageAvailable = false;
    static bool spilSDKPromotionsAvailable = false;
    static bool spilSDKServerTimePassed = false;
    static bool spilSDKIAPAvailable = false;
    /// <summary>
    /// True while the initialization error popup is showing. It stops AbortInit from opening a
    /// second popup and blocks CheckSDKInitFinish from completing.
    /// </summary>
    static bool errorPopupActive = false;

    //DO NOT remove this secret can not be changed in future releases
    const string secret = "appTemplateMini";

    /// <summary>
    /// Captured by Initialize so the SDK callbacks and the restart in AbortInit can reach the same
    /// registry, bundle config and SDK component.
    /// </summary>
    static GameComponents _gameComponents;
    static AssetBundlesConfig _abc;
    static Spil _spil;

    /// <summary>
    /// Registers services, optionally resets SDK state, and subscribes the SDK callbacks.
    /// Initialize can be called more than once, as the error popup's restart does, because each
    /// service is added only when absent. Startup finishes asynchronously through the callbacks,
    /// not when this method returns.
    /// </summary>
    public static void Initialize(GameComponents gameComponents, AssetBundlesConfig abc, Spil spil, bool resetSDK = false)
    {
      _gameComponents = gameComponents;
      _abc = abc;
      _spil = spil;
      #region Setup Components

      // Every block below registers a service only when TryGet returns null, so a repeat call
      // keeps the instances already registered, together with their state.
      if (gameComponents.TryGet<SessionData>() == null)
      {
        gameComponents.Register(new SessionData());
      }

      if (gameComponents.TryGet<ILogger>() == null)
      {
        // Registered under the ILogger type so that lookups by interface find Unity's logger.
        gameComponents.Register(Debug.unityLogger, typeof(ILogger));
      }

      if (gameComponents.TryGet<IDataStore>() == null)
      {
        // PlayerPrefs storage is wrapped in ObscuredDataStore, which is given the secret and
        // entropy fields, and the wrapper is registered under the IDataStore interface.
        IDataStore ds = new ObscuredDataStore(new PlayerPrefsDataStore(), secret, entropy);
        gameComponents.Register(ds, typeof(IDataStore));
      }

      if (gameComponents.TryGet<IEventDispatcher>() == null)
      {
        IEventDispatcher ed = new EventDispatcher("app");
        gameComponents.Register(ed, typeof(IEventDispatcher));
      }

      if (gameComponents.TryGet<UnityLogToFile>() == null)
      {
        // Only error, assert and exception log entries are written to the file.
        UnityLogToFile ltf = new UnityLogToFile(LogMask.Error | LogMask.Assert | LogMask.Exception);
        gameComponents.Register(ltf);
      }

      if (gameComponents.TryGet<StateMachineTicker>() == null)
      {
        gameComponents.Register(StateMachineTicker.instance);
      }

      if (gameComponents.TryGet<GameStateDataSynchronizer>() == null)
      {
        gameComponents.Register(new GameStateDataSynchronizer());
      }

      // StoriesPlatformAppFlow is skipped entirely when abc is null, even if it is not yet
      // registered.
      if (gameComponents.TryGet<StoriesPlatformAppFlow>() == null && abc != null)
      {
        gameComponents.Register(new StoriesPlatformAppFlow(gameComponents));
      }

      if (gameComponents.TryGet<StoriesShop>() == null)
      {
        gameComponents.Register(new StoriesShop());
      }

      if (gameComponents.TryGet<AssetBundleNamesProvider>() == null)
      {
        gameComponents.Register(new AssetBundleNamesProvider(gameComponents));
      }

      if (gameComponents.TryGet<PlayerInventory>() == null)
      {
        gameComponents.Register(new PlayerInventory());
      }

      if (gameComponents.TryGet<PlayerWallet>() == null)
      {
        gameComponents.Register(new PlayerWallet());
      }

      if (gameComponents.TryGet<IAPManager>() == null)
      {
        gameComponents.Register(new IAPManager(gameComponents));
      }

      if (gameComponents.TryGet<DeepLinkingManager>() == null)
      {
        gameComponents.Register(new DeepLinkingManager(gameComponents));
      }

      if (gameComponents.TryGet<KeysGenerator>() == null)
      {
        gameComponents.Register(KeysGenerator.instance);
      }

      if (gameComponents.TryGet<ImageLoader>() == null)
      {
        gameComponents.Register(ImageLoader.instance);
      }

      if (gameComponents.TryGet<SocialPlatformManager>() == null)
      {
        gameComponents.Register(new SocialPlatformManager(gameComponents));
      }

      if (gameComponents.TryGet<AchievementManager>() == null)
      {
        gameComponents.Register(new AchievementManager(gameComponents));
      }

      if (gameComponents.TryGet<PushNotificationsManager>() == null)
      {
        gameComponents.Register(new PushNotificationsManager(gameComponents));
      }

      if (gameComponents.TryGet<VideoAdsManager>() == null)
      {
        gameComponents.Register(new VideoAdsManager(gameComponents));
      }

      if (gameComponents.TryGet<BasicLoadedAssetsProvider>() == null)
      {
        gameComponents.Register(new BasicLoadedAssetsProvider());
      }

      if (gameComponents.TryGet<NetworkConnectionValidator>() == null)
      {
        gameComponents.Register(NetworkConnectionValidator.instance);
      }

      #endregion

      // The restart path from the error popup. It clears the config, user data, privacy and
      // initialized flags, so the callbacks below are subscribed again and those conditions must
      // be met anew. The game data, package, server time and IAP flags keep their values. Config
      // and user data are then requested again and the SDK is re-initialized.
      if (resetSDK)
      {
        spilSDKConfigUpdated = false;
        spilSDKUserDataAvailable = false;
        spilSDKPrivaycPolicyStatus = false;
        spilSDKInitialized = false;
        Spil.Instance.RequestGameConfig();
        Spil.Instance.RequestUserData();
        _spil.Initialize();
      }

      #region SDK callback setup
      // After a successful startup a later call skips this block. Most of these handlers remove
      // themselves when they first fire.
      if (!spilSDKInitialized)
      {
        Spil.Instance.OnConfigUpdated += OnConfigUpdated;
        Spil.Instance.OnUserDataAvailable += OnUserDataAvailable;
        Spil.Instance.OnPrivacyPolicyStatus += OnPrivaycPolicyStatusChanged;
        Spil.Instance.OnSpilGameDataAvailable += OnSpilGameDataAvailable;
        Spil.Instance.OnPromotionsAvailable += OnPromotionsAvailable;
        Spil.Instance.OnPackagesAvailable += OnPackagesAvailable;

        // The start of the merge chain: conflict, then the user's choice, then merge success or
        // failure, with each step swapping its own subscriptions.
        Spil.Instance.OnUserDataMergeConflict += OnUserDataMergeConflict;

        // The three error events share one handler, which forwards the SDK's message to AbortInit.
        Spil.Instance.OnConfigError += OnSpilError;
        Spil.Instance.OnUserDataError += OnSpilError;
        Spil.Instance.OnSpilGameDataError += OnSpilError;
        Spil.Instance.OnPackagesNotAvailable += OnPackagesNotAvailable;

        Spil.Instance.OnDailyBonusAvailable += OnDailyBonusAvailable;
        Spil.Instance.OnDailyBonusNotAvailable += OnDailyBonusNotAvailable;

        Spil.Instance.OnServerTimeRequestSuccess += OnServerTimeRequestSuccess;
        Spil.Instance.OnServerTimeRequestFailed += OnServerTimeRequestFailed;
      }
#endregion

      // The Zallezo.Update result is only logged and has no effect on the readiness gate.
      Zallezo.Update((success) => { Debug.Log("ZALLEZO FETCH STATUS: " + success); });

      // ConsoleCheats is registered last, after the callback setup, and gets the stored registry
      // reference.
      if (gameComponents.TryGet<ConsoleCheats>() == null)
      {
        gameComponents.Register(new ConsoleCheats(_gameComponents));
      }

    }

    /// <summary>
    /// Only logs. The package flag stays false, so the IAP condition waits until
    /// OnPackagesAvailable fires.
    /// </summary>
    static void OnPackagesNotAvailable()
    {
      Debug.Log("SPIL SDK PACKAGES NOT AVAILABLE");
    }

    /// <summary>
    /// Answers RequestDailyBonus, which OnUserDataAvailable sends, by hiding the daily login.
    /// </summary>
    private static void OnDailyBonusNotAvailable()
    {
      _gameComponents.Get<SessionData>().showDailyLogin = false;
    }

    /// <summary>
    /// Answers RequestDailyBonus by flagging the daily login to be shown.
    /// </summary>
    private static void OnDailyBonusAvailable()
    {
      _gameComponents.Get<SessionData>().showDailyLogin = true;
    }

    /// <summary>
    /// Server time is requested only from OnPrivaycPolicyStatusChanged. The returned time itself is
    /// unused; only success matters to the gate.
    /// </summary>
    private static void OnServerTimeRequestSuccess(long time)
    {
      spilSDKServerTimePassed = true;
      CheckSDKInitFinish();
    }

    /// <summary>
    /// Clears the flag and opens the error popup. These handlers stay subscribed until
    /// CheckSDKInitFinish succeeds, so a later server time response still updates the flag.
    /// </summary>
    private static void OnServerTimeRequestFailed(SpilErrorMessage errorMessage)
    {
      spilSDKServerTimePassed = false;
      AbortInit("The game was unable to connect to our server. \n\nPlease make sure you have a good connection and try again.", string.Empty);
    }

    /// <summary>
    /// Subscribed to NetworkConnectionValidator only after a successful startup. It acts only while
    /// spilSDKInitialized is false, that is after a reset. If the privacy status was already
    /// received, it is re-sent through _spil.Invoke; otherwise the SDK is initialized again.
    /// </summary>
    static void OnInternetRestored()
    {
      if (!spilSDKInitialized && _spil != null)
      {
        if (spilSDKPrivaycPolicyStatus)
        {
          _spil.Invoke("PrivacyPolicyStatus", new object[] { "true" });
        }
        else
        {
          _spil.Initialize();
        }
      }
    }

    /// <summary>
    /// Stores both data sets and replaces its own subscription with OnUserDataHandleMerge. It then
    /// shows a dialog comparing client time and device model for each side.
    /// </summary>
    private static void OnUserDataMergeConflict(MergeConflictData localDataMergeConflict, MergeConflictData remoteDataMergeConflict)
    {
      localData = localDataMergeConflict;
      remoteData = remoteDataMergeConflict;

      Spil.Instance.OnUserDataMergeConflict -= OnUserDataMergeConflict;
      Spil.Instance.OnUserDataHandleMerge += OnUserDataHandleMerge;

      string message = "Local time: " + localData.metaData.clientTime + "\nLocal device model: " + localData.metaData.deviceModel + "\n\n" +
                       "Remote time: " + remoteData.metaData.clientTime + "\nRemote device model: " + remoteData.metaData.deviceModel;
      // The three button labels correspond to the choices that OnUserDataHandleMerge compares
      // against the MergeConflict constants.
      Spil.Instance.ShowMergeConflictDialog("Merge Conflict", message, "Local", "Remote", "Merge");
    }

    /// <summary>
    /// Turns the user's choice into a JSON payload and sends it back to the SDK. It then listens
    /// for the merge outcome and stops listening for further choices.
    /// </summary>
    private static void OnUserDataHandleMerge(string mergeType)
    {
      Spil.Instance.OnUserDataHandleMerge -= OnUserDataHandleMerge;
      Spil.Instance.OnUserDataMergeSuccessful += OnMergeSuccessful;
      Spil.Instance.OnUserDataMergeFailed += OnMergeFailed;

      // If mergeType matches none of the three constants, mergeData stays null and is passed to
      // MergeUserData as it is.
      string mergeData = null;

      if (mergeType.Equals(MergeConflict.Local))
      {
        mergeData = JsonHelper.getJSONFromObject(localData);
      }
      else if (mergeType.Equals(MergeConflict.Remote))
      {
        mergeData = JsonHelper.getJSONFromObject(remoteData);
      }
      else if (mergeType.Equals(MergeConflict.Merge))
      {
        // The Merge choice combines player data and meta data from the local side with game state
        // from the remote side.
        MergeConflictData mergeConflictData = new MergeConflictData();
        mergeConflictData.playerData = localData.playerData;
        mergeConflictData.gameState = remoteData.gameState;
        mergeConflictData.metaData = localData.metaData;
        mergeData = JsonHelper.getJSONFromObject(mergeConflictData);
      }

      Spil.Instance.MergeUserData(mergeData, mergeType);
    }

    /// <summary>
    /// Drops both outcome handlers and shows a retry dialog that carries the same mergeData and
    /// mergeType.
    /// </summary>
    private static void OnMergeFailed(string mergeData, string mergeType)
    {
      Spil.Instance.OnUserDataMergeSuccessful -= OnMergeSuccessful;
      Spil.Instance.OnUserDataMergeFailed -= OnMergeFailed;

      Debug.LogError("Merge Failed!");
      Spil.Instance.ShowMergeFailedDialog("Merge Failed", "User Data could not be merged. Please try again!",
                                          "Try Again", mergeData, mergeType);
    }

    /// <summary>
    /// A successful merge is treated as user data arriving. OnUserDataAvailable is called directly,
    /// which sets the user data flag and rechecks the gate.
    /// </summary>
    private static void OnMergeSuccessful()
    {
      Spil.Instance.OnUserDataMergeSuccessful -= OnMergeSuccessful;
      Spil.Instance.OnUserDataMergeFailed -= OnMergeFailed;
      OnUserDataAvailable();
    }

    /// <summary>
    /// Runs once, because it unsubscribes itself. It sets the privacy flag, raises
    /// onPrivacyPolicyStatus, requests server time, tracks load time, and checks the gate.
    /// </summary>
    static void OnPrivaycPolicyStatusChanged(bool accepted)
    {
      Debug.Log("PRIVACY POLICY SETTINGS UPDATED");

      Spil.Instance.OnPrivacyPolicyStatus -= OnPrivaycPolicyStatusChanged;
      spilSDKPrivaycPolicyStatus = true;

      if (onPrivacyPolicyStatus != null)
      {
        onPrivacyPolicyStatus();
      }

      Debug.Log("LOAD TIME: Privacy Policy updated " + Time.realtimeSinceStartup);
      // Server time is requested only here, so the server time condition cannot be met before the
      // privacy condition.
      Spil.Instance.RequestServerTime();
      // Load time is sent in whole milliseconds. For example, 2.3456 seconds becomes 2345.6 and
      // rounds to 2346, tracked under "1_appStarts".
      SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000.0f), "1_appStarts").Track();
      CheckSDKInitFinish();
    }

    /// <summary>
    /// Removes the user data and merge conflict handlers so no later conflict dialog appears, sets
    /// the flag, requests the daily bonus, then tries inventory and wallet setup and the gate. Any
    /// exception goes to AbortInit.
    /// </summary>
    static void OnUserDataAvailable()
    {
      try
      {
        Debug.LogWarning("SPIL SDK CALLBACK - RETREIVED USER DATA");
        Debug.LogWarning(Spil.PlayerData.ToString());

        Spil.Instance.OnUserDataAvailable -= OnUserDataAvailable;
        Spil.Instance.OnUserDataMergeConflict -= OnUserDataMergeConflict;
        spilSDKUserDataAvailable = true;

        Spil.Instance.RequestDailyBonus();

        CheckSDKInventoryAndWallet();

        CheckSDKInitFinish();
      }

      catch(Exception ex)
      {
        AbortInit(ex.Message, ex.StackTrace);
      }
    }

    /// <summary>
    /// Called from both the user data and the game data callbacks. It does nothing until both flags
    /// are true, so whichever callback arrives second performs the setup. A missing component is
    /// logged, not thrown.
    /// </summary>
    private static void CheckSDKInventoryAndWallet()
    {
      if (spilSDKUserDataAvailable && spilSDKGameDataAvailable)
      {
        PlayerInventory playerInventory = _gameComponents.TryGet<PlayerInventory>();

        if (playerInventory == null)
        {
          Debug.LogError("Required component PlayerInventory not found");
        }
        else
        {
          playerInventory.Init(_gameComponents.TryGet<IEventDispatcher>());
        }

        PlayerWallet playerWallet = _gameComponents.TryGet<PlayerWallet>();

        if (playerWallet == null)
        {
          Debug.LogError("Required component PlayerWallet not found");
        }
        else
        {
          playerWallet.Init(_gameComponents.TryGet<IEventDispatcher>());
        }

        Debug.Log("LOAD TIME: User Data Avaiable updated " + Time.realtimeSinceStartup);
      }
    }

#region spilCallbacks
    /// <summary>
    /// Runs once, because it unsubscribes itself. It initializes StoriesShop with the event
    /// dispatcher, then attempts inventory and wallet setup and checks the gate. Exceptions go to
    /// AbortInit.
    /// </summary>
    static void OnSpilGameDataAvailable()
    {
      try
      {
        Spil.Instance.OnSpilGameDataAvailable -= OnSpilGameDataAvailable;
        spilSDKGameDataAvailable = true;

        StoriesShop shop = _gameComponents.TryGet<StoriesShop>();

        if (shop == null)
        {
          Debug.LogError("Required component StoriesShop not found");
        }
        else
        {
          shop.Init(_gameComponents.TryGet<IEventDispatcher>());
        }

        Debug.Log("LOAD TIME: Spil Game Data avaiable " + Time.realtimeSinceStartup);
        CheckSDKInventoryAndWallet();
        CheckSDKInitFinish();
      }
      catch (Exception ex)
      {
        AbortInit(ex.Message, ex.StackTrace);
      }
    }

    /// <summary>
    /// Packages and promotions both go through TryToInitializeShop, but only the package flag
    /// decides whether it proceeds.
    /// </summary>
    static void OnPackagesAvailable()
    {
      spilSDKPackageAvailable = true;
      TryToInitializeShop();
    }

    /// <summary>
    /// Promotions alone do not complete IAP setup; they only retry TryToInitializeShop.
    /// </summary>
    static void OnPromotionsAvailable()
    {
      spilSDKPromotionsAvailable = true;
      TryToInitializeShop();
    }

    /// <summary>
    /// Proceeds only when packages are available and IAPManager is not yet initialized. It sets the
    /// IAP flag, drops both triggering handlers, initializes IAPManager, and checks the gate.
    /// </summary>
    static void TryToInitializeShop()
    {
      IAPManager iapManager = _gameComponents.TryGet<IAPManager>();
      if (spilSDKPackageAvailable && !iapManager.initialized)
      {
        spilSDKIAPAvailable = true;

        Spil.Instance.OnPromotionsAvailable -= OnPromotionsAvailable;
        Spil.Instance.OnPackagesAvailable -= OnPackagesAvailable;

        if (iapManager == null)
        {
          Debug.LogError("Required component IAPManager not found");
        }
        else
        {
          iapManager.Init(_gameComponents.TryGet<IEventDispatcher>());
        }

        Debug.Log("LOAD TIME: Packages / Promotions avaiable " + Time.realtimeSinceStartup);
        CheckSDKInitFinish();
      }
    }

    /// <summary>
    /// Reads the "GameConfig" value, parses it with JsonUtility, replaces any registered
    /// GameConfig, sets up the asset bundle manager, and checks the gate. Exceptions go to
    /// AbortInit.
    /// </summary>
    static void OnConfigUpdated()
    {
      try
      {
        Debug.LogWarning("SPIL SDK CALLBACK - CONFIG DATA RETREIVED");
        Spil.Instance.OnConfigUpdated -= OnConfigUpdated;
        spilSDKConfigUpdated = true;
        Debug.Log("LOAD TIME: Game Config parsing started " + Time.realtimeSinceStartup);
        string gameConfigStr = Spil.Instance.GetConfigValue("GameConfig");

        // An empty config stops processing here, clears the config flag and opens the error popup,
        // so startup cannot complete without a game config.
        if (String.IsNullOrEmpty(gameConfigStr))
        {
          Debug.LogError("CONFIG FILE CORRUPTED! Aborting start");
          spilSDKConfigUpdated = false;
          AbortInit("CONFIG FILE CORRUPTED! Aborting start", string.Empty);
          return;
        }
        Debug.Log(gameConfigStr);
        GameConfig gameConfig = JsonUtility.FromJson<GameConfig>(gameConfigStr);

        Debug.Log(gameConfig);
        gameConfig.Init();

        GameConfig storedConfig = _gameComponents.TryGet<GameConfig>();

        // The old config is unregistered before the new one is registered, so later lookups return
        // the freshly parsed config.
        if (storedConfig != null)
        {
          _gameComponents.Unregister(storedConfig);
          storedConfig = null;
        }

        _gameComponents.Register(gameConfig);

        IAssetBundleManager abm = null;
        // The recreate path builds a bundle config from the game config. The other path reuses a
        // registered manager, or creates one from _abc with the resolution variant.
        if (recreateBundleConfigFromGameConfig)
        {
          UpdateAssetBundleManagerConfig(gameConfig);
          abm = _gameComponents.TryGet<IAssetBundleManager>();
        }
        else
        {
          if (_gameComponents.TryGet<IAssetBundleManager>() == null)
          {
            if (gameConfig != null)
            {
              _abc.SetVariants(new[] { ResolutionDetector.resolutionPrefix });
              if (abm == null)
              {
                abm = new AssetBundleManagerStandard(_abc);
              }
              _gameComponents.Register(abm);
            }
          }
          abm = _gameComponents.TryGet<IAssetBundleManager>();
        }

        // The first argument is null, and bundle manager errors are routed through
        // OnAssetBundlesError into the error popup.
        abm.Initialize(null, OnAssetBundlesError);

        Debug.Log("LOAD TIME: Game Config updated " + Time.realtimeSinceStartup);
        CheckSDKInitFinish();
      }
      catch (Exception ex)
      {
        AbortInit(ex.Message, ex.StackTrace);
      }
    }

    /// <summary>
    /// Copies settings from _abc into a new config, adds the manifest id and resolution variant,
    /// and then fills the manager's entry dictionary from the game config's books and sounds.
    /// newAbc is used only when no manager is registered; otherwise entries go into the registered
    /// manager's config.
    /// </summary>
    private static void UpdateAssetBundleManagerConfig(GameConfig gameConfig)
    {
      AssetBundlesConfig newAbc = new AssetBundlesConfig();
      newAbc.addTimeStampToBundles = _abc.addTimeStampToBundles;
      newAbc.manifestInApp = _abc.manifestInApp;
      newAbc.includeAppVersionInUrl = _abc.includeAppVersionInUrl;
      newAbc.compression = _abc.compression;
      newAbc.SetRemoteBasePath(_abc.urlRemoteBasePath);
      newAbc.CreateDictionary();

      // The manifest id is set only for a remote manifest with timestamps enabled. For example, a
      // manifestTimestamp of 42 gives "_42".
      if (!newAbc.manifestInApp && newAbc.addTimeStampToBundles)
      {
        newAbc.manifestCustomId = "_" + gameConfig.manifestTimestamp;
      }
      newAbc.SetVariants(new[] { ResolutionDetector.resolutionPrefix });
      IAssetBundleManager abm = null;
      if (_gameComponents.TryGet<IAssetBundleManager>() == null)
      {
        if (gameConfig != null)
        {
          if (abm == null)
          {
            abm = new AssetBundleManagerStandard(newAbc);
          }
          _gameComponents.Register(abm);
        }
      }
      else
      {
        if (_gameComponents.TryGet<IAssetBundleManager>() != null)
        {
          abm = _gameComponents.TryGet<IAssetBundleManager>();
        }
      }

      try
      {
        // Create all assetBundles from Game Config                
        foreach (GameConfigBookDefinition book in gameConfig.books)
        {
          // A book without a bundleId gets entries from its bundles, chapters and character
          // chapters instead of a single entry.
          if (book.bundleId == null)
          {// this probably means that this book has chapters/separate chapters/subchapters so we need to manually construct their asset bundle names
            if (book.bundles != null && book.bundles.Length > 0)
            {
              foreach (GameConfigBundleDefinition bundle in book.bundles)
              {
                // A non-zero SD size marks a bundle that has resolution variants, so two entries
                // are added; for example, bundleId "b1" gives "b1.hd" and "b1.sd". With both SD
                // sizes at zero, one entry is added under the bare bundleId.
                if (bundle.fileSizeSD != 0 || bundle.uncompressedFileSizeSD != 0)
                {
                  AssetBundlesConfig.AssetBundleConfigEntry hdAssetBundleEntry = ConstructBundleEntry(bundle, book.isRemote, "hd");
                  AssetBundlesConfig.AssetBundleConfigEntry sdAssetBundleEntry = ConstructBundleEntry(bundle, book.isRemote, "sd");

                  // Each insert here and below is guarded by ContainsKey, so when two definitions
                  // produce the same name, the first one is kept.
                  if (!abm.config.entriesDictionary.ContainsKey(hdAssetBundleEntry.name))
                  {
                    abm.config.entriesDictionary.SetElement(hdAssetBundleEntry.name, hdAssetBundleEntry);
                  }

                  if (!abm.config.entriesDictionary.ContainsKey(sdAssetBundleEntry.name))
                  {
                    abm.config.entriesDictionary.SetElement(sdAssetBundleEntry.name, sdAssetBundleEntry);
                  }

                }
                else
                {
                  AssetBundlesConfig.AssetBundleConfigEntry assetBundleEntry = ConstructBundleEntry(bundle, book.isRemote);
                  if (!abm.config.entriesDictionary.ContainsKey(assetBundleEntry.name))
                  {
                    abm.config.entriesDictionary.Add(assetBundleEntry.name, assetBundleEntry);
                  }
                }
              }
            }

            if (book.chapters != null)
            {
              foreach (GameConfigChapterDefinition chapter in book.chapters)
              {
                // Chapters with a null bundle or an empty bundleId are skipped.
                if (chapter.chapterBundle != null && !string.IsNullOrEmpty(chapter.chapterBundle.bundleId))
                {
                  AssetBundlesConfig.AssetBundleConfigEntry assetBundleEntry = ConstructBundleEntry(chapter.chapterBundle, book.isRemote);
                  if (!abm.config.entriesDictionary.ContainsKey(assetBundleEntry.name))
                  {
                    abm.config.entriesDictionary.Add(assetBundleEntry.name, assetBundleEntry);
                  }
                }
              }
            }

            if (book.characterChapters != null)
            {
              foreach (GameConfigChapterDefinition characterChapter in book.characterChapters)
              {
                if (characterChapter.chapterBundle != null && !string.IsNullOrEmpty(characterChapter.chapterBundle.bundleId))
                {
                  AssetBundlesConfig.AssetBundleConfigEntry assetBundleEntry = ConstructBundleEntry(characterChapter.chapterBundle, book.isRemote);
                  if (!abm.config.entriesDictionary.ContainsKey(assetBundleEntry.name))
                  {
                    abm.config.entriesDictionary.Add(assetBundleEntry.name, assetBundleEntry);
                  }
                }
              }
            }
          }
          else
          {
            // A book with its own bundleId gets a single entry, with its sizes and timestamp taken
            // from the book itself.
            AssetBundlesConfig.AssetBundleConfigEntry abce = new AssetBundlesConfig.AssetBundleConfigEntry();
            abce.name = book.bundleId;
            abce.dest = book.isRemote ? AssetBundlesConfig.Destination.Remote : AssetBundlesConfig.Destination.StreamingAssets;
            abce.fileSize = book.fileSize;
            abce.uncompressedFileSize = book.uncompressedFileSize;
            abce.buildTimeStamp = book.bundleTimeStamp;

            if (!abm.config.entriesDictionary.ContainsKey(book.bundleId))
            {
              abm.config.entriesDictionary.Add(book.bundleId, abce);
            }
          }

          // Chapter data and snippet data always get both hd and sd entries, whatever their SD
          // sizes.
          if (book.chapterData != null && book.chapterData.bundleId != null)
          {
            AssetBundlesConfig.AssetBundleConfigEntry archiveDataBundleABCEHD = ConstructBundleEntry(book.chapterData, book.isRemote, "hd");
            AssetBundlesConfig.AssetBundleConfigEntry archiveDataBundleABCESD = ConstructBundleEntry(book.chapterData, book.isRemote, "sd");

            if (!abm.config.entriesDictionary.ContainsKey(archiveDataBundleABCEHD.name))
            {
              abm.config.entriesDictionary.Add(archiveDataBundleABCEHD.name, archiveDataBundleABCEHD);
            }

            if (!abm.config.entriesDictionary.ContainsKey(archiveDataBundleABCESD.name))
            {
              abm.config.entriesDictionary.Add(archiveDataBundleABCESD.name, archiveDataBundleABCESD);
            }
          }

          if (book.snippetData != null && book.snippetData.bundleId != null)
          {
            AssetBundlesConfig.AssetBundleConfigEntry snippetBundleABCEHD = ConstructBundleEntry(book.snippetData, book.isRemote, "hd");
            AssetBundlesConfig.AssetBundleConfigEntry snippetBundleABCESD = ConstructBundleEntry(book.snippetData, book.isRemote, "sd");

            if (!abm.config.entriesDictionary.ContainsKey(snippetBundleABCEHD.name))
            {
              abm.config.entriesDictionary.Add(snippetBundleABCEHD.name, snippetBundleABCEHD);
            }

            if (!abm.config.entriesDictionary.ContainsKey(snippetBundleABCESD.name))
            {
              abm.config.entriesDictionary.Add(snippetBundleABCESD.name, snippetBundleABCESD);
            }
          }
        }

        // Sound bundles are always marked remote and have no variant suffix.
        foreach (GameConfigBundleDefinition bundle in gameConfig.soundList)
        {
          AssetBundlesConfig.AssetBundleConfigEntry assetBundleEntry = ConstructBundleEntry(bundle, true);
          if (!abm.config.entriesDictionary.ContainsKey(assetBundleEntry.name))
          {
            abm.config.entriesDictionary.Add(assetBundleEntry.name, assetBundleEntry);
          }
        }
      }

      catch (Exception ex)
      {
        // An exception stops adding entries and opens the error popup. Entries added before the
        // failure stay in the dictionary.
        AbortInit(ex.Message, ex.StackTrace);
      }
    }

    /// <summary>
    /// Builds an entry named bundleId, or bundleId + "." + variant when a variant is given. Only
    /// "sd" selects the SD sizes; any other variant, including "hd", uses the default sizes.
    /// </summary>
    static AssetBundlesConfig.AssetBundleConfigEntry ConstructBundleEntry(GameConfigBundleDefinition bundle, bool isRemote, string variant = null)
    {
      AssetBundlesConfig.AssetBundleConfigEntry assetBundleEntry = new AssetBundlesConfig.AssetBundleConfigEntry();
      if (String.IsNullOrEmpty(variant))
      {
        assetBundleEntry.name = bundle.bundleId;
      }
      else
      {
        assetBundleEntry.name = bundle.bundleId + "." + variant;
      }
      assetBundleEntry.dest = isRemote ? AssetBundlesConfig.Destination.Remote : AssetBundlesConfig.Destination.StreamingAssets;
      assetBundleEntry.buildTimeStamp = bundle.bundleTimeStamp;

      if (!String.IsNullOrEmpty(variant) && variant == "sd")
      {
        assetBundleEntry.fileSize = bundle.fileSizeSD;
        assetBundleEntry.uncompressedFileSize = bundle.uncompressedFileSizeSD;
      }
      else
      {
        assetBundleEntry.uncompressedFileSize = bundle.uncompressedFileSize;
        assetBundleEntry.fileSize = bundle.fileSize;
      }
      return assetBundleEntry;
    }

    /// <summary>
    /// Called after every flag change. It completes startup only when all conditions hold, then
    /// initializes the dependent services in order and raises onSpilSDKInitialized.
    /// </summary>
    static void CheckSDKInitFinish()
    {
      Debug.Log("SDK STATUS CHECK " +
                "\n*************" +
                "\nspilSDKConfigUpdated - " + spilSDKConfigUpdated +
                "\nspilSDKPrivaycPolicyStatus - " + spilSDKPrivaycPolicyStatus +
                "\nspilSDKUserDataAvailable - " + spilSDKUserDataAvailable +
                "\nspilSDKIAPAvailable - " + spilSDKIAPAvailable +
                "\nerrorPopupActive - " + errorPopupActive);

      // Game data is not checked directly here; it only affects inventory, wallet and shop setup.
      if (spilSDKConfigUpdated && spilSDKPrivaycPolicyStatus && spilSDKUserDataAvailable && spilSDKServerTimePassed && !errorPopupActive && spilSDKIAPAvailable)
      {
        StoriesShop storiesShop = _gameComponents.TryGet<StoriesShop>();

        storiesShop.CacheBundles();
        // The flag is set before the dependent services start, so a later Initialize call skips
        // resubscribing the callbacks.
        spilSDKInitialized = true;
        Debug.Log("Spil SDK Initialization finished!");
        Debug.Log("Spil User ID is " + Spil.Instance.GetSpilUserId());
        // Crashlytics is given the same user id as the SDK, so crash reports can be matched to SDK
        // users.
        Fabric.Crashlytics.Crashlytics.SetUserIdentifier(Spil.Instance.GetSpilUserId());

        // Unlike the lookups around it, Get is used here. GameStateDataSynchronizer needs the
        // registry in Init before OnLoginCompleted is called.
        GameStateDataSynchronizer gameState = _gameComponents.Get<GameStateDataSynchronizer>();
        gameState.Init(_gameComponents);
        gameState.OnLoginCompleted();

        AchievementManager achievementManager = _gameComponents.TryGet<AchievementManager>();
        achievementManager.Init();

        SocialPlatformManager socialPlatformManager = _gameComponents.TryGet<SocialPlatformManager>();
        socialPlatformManager.AttemptAutomaticAuthentication();

        VideoAdsManager videoAdsManager = _gameComponents.TryGet<VideoAdsManager>();
        videoAdsManager.RequestRewardVideos();

        KeysGenerator keysGen = _gameComponents.TryGet<KeysGenerator>();
        if (keysGen != null)
        {
          keysGen.InitGenerator(_gameComponents);
        }

        // LocalNotificationInitializer is not among the services Initialize registers, so this
        // step runs only if it was registered beforehand.
        LocalNotificationInitializer localNotificationInitializer = _gameComponents.TryGet<LocalNotificationInitializer>();
        if (localNotificationInitializer != null)
        {
          localNotificationInitializer.Initialize();
        }

        NetworkConnectionValidator networkValidator = _gameComponents.TryGet<NetworkConnectionValidator>();
        if(networkValidator != null)
        {
          networkValidator.BeginInternetChecks(_gameComponents);
          // The internet-restored handler is attached only after startup succeeds, which lets a
          // later reset be resumed once the connection returns.
          networkValidator.onInternetRestored += OnInternetRestored;
        }

        // Dropped here so that later server time responses cannot change state after startup.
        Spil.Instance.OnServerTimeRequestFailed -= OnServerTimeRequestFailed;
        Spil.Instance.OnServerTimeRequestSuccess -= OnServerTimeRequestSuccess;

        if (onSpilSDKInitialized != null)
        {
          onSpilSDKInitialized();
        }
      }
    }

    private static void OnSpilError(SpilErrorMessage errorMessage)
    {
      // Only the SDK's message text is shown; no stack trace is available for these errors.
      AbortInit(errorMessage.message, string.Empty);
    }

    private static void OnAssetBundlesError(string errorMessage)
    {
      // Bundle manager failures reuse the same popup as SDK failures.
      AbortInit(errorMessage, string.Empty);
    }

    /// <summary>
    /// Shows at most one error popup; while it is open, further errors are ignored. Closing the
    /// popup clears the guard, restarts Initialize with resetSDK, and rechecks the gate.
    /// </summary>
    private static void AbortInit(string err, string stackTrace)
    {
      if (!errorPopupActive)
      {
        PopupManager popupManager = _gameComponents.TryGet<PopupManager>();
        PopupFactory factory = _gameComponents.TryGet<PopupFactory>();

        InitializationErrorPopup popup = factory.Create(StoriesPopups.InitializationErrorPopup.ToString()) as InitializationErrorPopup;
        Debug.LogWarning("Showing initialization error popup!");
        // Retry only closes the popup. The restart lives in onClosed, so closing the popup by any
        // route starts it.
        popup.onRetry += (Popup target) =>
        {
          popup.Close(StoriesSounds.POPUP_CLOSE);
        };

        popup.onClosed += ((Popup target) =>
        {
          errorPopupActive = false;
          Debug.LogWarning("Restart Initialization");
          Initialize(_gameComponents, _abc, _spil, true);

          CheckSDKInitFinish();
        });

        popup.Init(err, stackTrace);
        popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
        // The guard is set only after Show is called. Until the popup is closed,
        // CheckSDKInitFinish cannot complete.
        errorPopupActive = true;
      }
    }
#endregion

    // Placeholder entropy; supply the production bytes.
    private static readonly byte[] entropy = {
      0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
      0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
    };
  }
}
