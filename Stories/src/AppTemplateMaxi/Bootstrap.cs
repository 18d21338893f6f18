/*
 * Starts the application from a persistent object. Awake builds the shared GameComponents
 * container, publishes it through the ComponentsProvider asset, initializes the basic components
 * and looks up the logger, data store and application flow. Start then calls Initialize on every
 * registered IInitializable. The flow is entered only once the Spil SDK reports that it is
 * initialized. On losing focus, pausing or quitting, the data store is synchronized and the log
 * file is flushed.
 */
using System.Collections.Generic;
using GarraVel;
using GarraVel.AssetBundles;
using GarraVel.Debugging;
using SpilGames.Unity;
using UnityEngine;

/// <summary>
/// Initializes basic components for the application.
/// </summary>
namespace AppTemplateMaxi
{
    public sealed class Bootstrap : MonoBehaviour
    {
        public enum ApplicationType
        {
            SINGLE_SCENE,
            MULTI_SCENE
        }

        public ApplicationType applicationType;
        public ComponentsProvider componentsProvider;
        public AssetBundlesConfig assetBubdleConfig;
        public Spil spil;

        /// <summary>
        /// These three fields carry an Optional attribute tied to applicationType being equal to
        /// SINGLE_SCENE.
        /// </summary>
        [Optional("applicationType", (int) ApplicationType.SINGLE_SCENE, OptionalAttribute.Condition.EQUAL)]
        public PopupFactory popupFactory;

        [Optional("applicationType", (int) ApplicationType.SINGLE_SCENE, OptionalAttribute.Condition.EQUAL)]
        public PopupManager popupManager;

        [Optional("applicationType", (int) ApplicationType.SINGLE_SCENE, OptionalAttribute.Condition.EQUAL)]
        public SimpleViewManager viewManager;

        private StateMachine _applicationFlow;

        private GameComponents _gameComponents;
        private UnityLogToFile _logger;
        private IDataStore _dataStore;
        public bool recreateBundleConfigFromGameConfig = true;

        private void Awake()
        {
            Debug.Log("LOAD TIME: Start " + Time.realtimeSinceStartup);

            Application.targetFrameRate = 60;

            // Make main game object persistent across scene ( execute only once ).
            DontDestroyOnLoad(gameObject);

            _gameComponents = new GameComponents();
            componentsProvider.components = _gameComponents;


            // The static flag is copied before Initialize so that it is already in place when
            // initialization runs.
            BasicComponentsInitializer.recreateBundleConfigFromGameConfig = recreateBundleConfigFromGameConfig;
            BasicComponentsInitializer.Initialize(_gameComponents, assetBubdleConfig, spil, false);
            BasicComponentsInitializer.onSpilSDKInitialized += OnSpilSDKInitialized;

            _logger = _gameComponents.Get<UnityLogToFile>();
            _dataStore = _gameComponents.Get<IDataStore>();

            _gameComponents.Get<SessionData>().applicationType = applicationType;


            // The flow is registered with the ticker here but is not entered until the Spil SDK
            // callback fires.
            _applicationFlow = _gameComponents.TryGet<StoriesPlatformAppFlow>();

            StateMachineTicker stateMachineTicker = _gameComponents.Get<StateMachineTicker>();

            if (stateMachineTicker != null)
                stateMachineTicker.Register(_applicationFlow);
        }

        private void Start()
        {
            // Start runs after every Awake in the loaded scene, so components registered during
            // Awake are included in this list.
            List<IInitializable> list = new List<IInitializable>();
            _gameComponents.GetAll(list);

            for (int index = 0, count = list.Count; index < count; index++)
            {
                IInitializable item = list[index];
                item.Initialize();
            }
        }

        private void OnSpilSDKInitialized()
        {
            Debug.Log("LOAD TIME: SPIL SDK INITIALIZED " + Time.realtimeSinceStartup);
            _applicationFlow.Enter();
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            // Only losing focus triggers a flush; regaining focus does nothing.
            if (hasFocus)
                return;

            FlushDataStore();
            FlushLog();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Flushes when the application goes into pause, not when it resumes.
            if (!pauseStatus)
                return;

            FlushDataStore();
            FlushLog();
        }

        private void OnApplicationQuit()
        {
            FlushDataStore();
            FlushLog();
        }

        private void FlushDataStore()
        {
            // Both flush helpers tolerate a component that was never registered.
            if (_dataStore != null)
                _dataStore.Synchronize();
        }

        private void FlushLog()
        {
            if (_logger != null)
                _logger.Flush();
        }
    }
}
