/*
 * Boots a scene. Awake makes sure a GameComponents container exists, fills it with the basic
 * components and records the application type in SessionData. It then reuses or creates the
 * StoriesPlatformAppFlow state machine and registers it with the StateMachineTicker. Start
 * initializes every IInitializable component and then, only in the active scene, enters the
 * configured state, either at once or after a SceneInitializer on the same object finishes.
 */
using GarraVel.AssetBundles;
using UnityEngine;

namespace AppTemplateMaxi
{

	public class SceneStateMachineStarter : MonoBehaviour
	{
		public ComponentsProvider	componentProvider;

		public AssetBundlesConfig 	assetBubdleConfig;

		public Bootstrap.ApplicationType applicationType = Bootstrap.ApplicationType.MULTI_SCENE;
		public string stateName;


        public SpilGames.Unity.Spil spil;

        private GarraVel.StateMachine	_applicationFlow;

		private void Awake()
		{
			if (componentProvider == null)
				throw new System.ArgumentNullException ("componentProvider");
			
			if (componentProvider.components == null)
				componentProvider.components = new GarraVel.GameComponents ();
			
			BasicComponentsInitializer.Initialize (componentProvider.components, assetBubdleConfig,spil, false);
			var sessionData = componentProvider.components.Get<SessionData>();
			sessionData.applicationType = applicationType;

			// Create the game state machine and register it as a game component.
			_applicationFlow = componentProvider.components.TryGet<StoriesPlatformAppFlow>();
			// Reusing a flow that is already registered keeps a single state machine in the shared
			// components.
			if (_applicationFlow == null)
			{
				_applicationFlow = new StoriesPlatformAppFlow(componentProvider.components);
				componentProvider.components.Register(_applicationFlow);
			}

			var stateMachineTicker = componentProvider.components.Get<StateMachineTicker>();
			if (_applicationFlow != null && stateMachineTicker != null)
			{
				stateMachineTicker.Register(_applicationFlow);
			}

		}

		private void Start()
		{
			// Initialize all game components (e.g. loading data,  creating UI, etc.).
			var initComponents = new System.Collections.Generic.List<GarraVel.IInitializable>();
			componentProvider.components.GetAll(initComponents);
			int count = initComponents.Count;
			for (int i = 0; i < count; ++i)
			{
				var component = initComponents[i];
				component.Initialize();
			}

			// A starter in a scene that is not the active one stops after initializing components
			// and enters no state.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene() != gameObject.scene)
				return;

			var startupController = GetComponent<SceneInitializer>();

            if (startupController == null)
            {
                _applicationFlow.Enter(stateName);
            }
            else
            {
                // Entering the state waits for the initializer's onFinish, for example after
                // ScrollMapStateInitializer has built and registered the scroll map.
                startupController.onFinish += () => _applicationFlow.Enter(stateName);
                startupController.StartInitialization();
			}
		}
	}

}
