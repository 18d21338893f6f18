/*
 * Switches to a target scene, optionally through an intermediate loading scene that shows
 * progress. With additive loading, a helper object streams the scene in, then OnUpdate runs the
 * new scene's SceneInitializer if there is one, and keeps the loading screen up until
 * minLoadingTime has passed before it unloads the loading scene and fires onComplete. Progress is
 * split into three bands: scene loading, initialization, and a final 5% for the minimum wait.
 * Without additive loading, the scene is loaded directly and onComplete fires after a short delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;

using System;
using Stories;

using GarraVel;

namespace AppTemplateMaxi
{
	public class LoadNextSceneState : State
	{
		public Transition onComplete;
		public Transition onFail;

		public float minLoadingTime = 2f;

		public string loadingSceneName;
		public string loadedSceneName;
		public bool loadAdditevly;

		protected float loadTimeStart;

		protected GameComponents	gameComponents;
		protected GameObject		loadingObject;
		protected bool				loadingComplete;

		protected bool				initializationComplete;

		protected bool				initializationStarted;

		public	LoadingProgressScreen loadingScreen;

		protected	bool audioListenersFixed = false;

		private float sceneLoadingProgressFactor = 0.9f;
		private float initProgressFactor = 0.05f;

		public LoadNextSceneState(StateMachine machine, string stateName, string loadingSceneName, string loadedSceneName, bool loadAdditevly, 
			float loadWeight, float initWeight, GameComponents gameComponents) : base(machine, stateName)
		{
			this.gameComponents		= gameComponents;
			this.loadAdditevly		= loadAdditevly;
			this.loadingSceneName	= loadingSceneName;
			this.loadedSceneName	= loadedSceneName;

			// The two weights share the first 95% of the bar: loadWeight 3 and initWeight 1 give
			// 0.75 * 0.95 = 0.7125 for loading and 0.25 * 0.95 = 0.2375 for initialization,
			// leaving 0.95 to 1.0 for OnWaitProgress.
			sceneLoadingProgressFactor		= (loadWeight / (loadWeight + initWeight)) * 0.95f;
			initProgressFactor				= (initWeight / (loadWeight + initWeight)) * 0.95f;
		}

		protected override void OnEnter()
		{
			base.OnEnter();

			if(!string.IsNullOrEmpty(loadingSceneName))
			{
				SceneManager.LoadScene(loadingSceneName);
				// The handler unsubscribes itself, so LoadNextScene runs once for each load of the
				// loading scene.
				SceneManager.sceneLoaded += OnLoadingScreenSceneLoaded;
			}
			else
			{
				LoadNextScene();
			}
		}

		private void OnLoadingScreenSceneLoaded(Scene loadedScene, LoadSceneMode mode)
		{
			SceneManager.sceneLoaded -= OnLoadingScreenSceneLoaded;
			LoadNextScene();
		}

		protected virtual void InitLoadingSceneView()
		{	
			loadingScreen = gameComponents.Get<LoadingProgressScreen>();

			// Optional LOADING_DATA from the parent machine; when it is absent or has no
			// background, the default background is used.
			LoadingStateData loadingData = this.parent.PopObject<LoadingStateData>("LOADING_DATA");

			if(loadingData != null)
			{
				loadingScreen.CheckForTutorialPanel();

				if(loadingData.loadingBackground != null)
				{
					loadingScreen.SetLoadingBackground(loadingData.loadingBackground);
				}
				else
				{
					loadingScreen.SetLoadingBackground();
				}
			}
			else
			{
				loadingScreen.SetLoadingBackground();
			}

			
		}


		protected void LoadNextScene()
		{	
			if(this == null) return;

			
			InitLoadingSceneView();


			Debug.Log(Time.time + ": START SCENE LOADING");

			
			Resources.UnloadUnusedAssets();

			if(loadAdditevly)
			{
				Debug.Log("LOAD NEXT SCEEN - LOADING ADDITEVLY");
				loadingObject		= new GameObject("Loading Object");
				AsyncSceneLoadingComponent loader = loadingObject.AddComponent<AsyncSceneLoadingComponent>();
				loader.onLoadingProgress	+= 	OnLoadProgress;
				loader.onLoadingComplete	+= 	OnLoadCompleted;

				loader.Load(loadedSceneName);

				// The minimum time is measured from here, so it overlaps loading and
				// initialization instead of being added after them.
				loadTimeStart		= Time.time;
				loadingComplete		= false;
				initializationComplete = false;
				initializationStarted = false;
			}
			else
			{
				Debug.Log("LOAD NEXT SCEEN - LOADING STANDARD");
				SceneManager.LoadScene(loadedSceneName);
				Delayed.Call(0.1f, delegate
				{
					onComplete.Perform();
				});
			}
		}

		protected void OnLoadProgress(float progress)
		{
			loadingScreen.SetProgress(progress * sceneLoadingProgressFactor);
		}

		protected void OnLoadCompleted()
		{
			Debug.Log(Time.time + ": SCENE LOADING ENDED");
			loadingComplete = true;

			OnLoadProgress(1f);

			// Cleared so that the next OnUpdate starts initialization, which it then does only
			// once.
			initializationStarted = false;
		}

		protected void OnInitProgress(float progress)
		{
			loadingScreen.SetProgress(sceneLoadingProgressFactor + initProgressFactor * progress);
		}

		protected void OnInitProgress(float progress, long bytesDownloaded, long totalBytesToDownload)
		{
			loadingScreen.SetProgress(progress, bytesDownloaded, totalBytesToDownload);

		}

		protected void OnWaitProgress(float progress)
		{
			loadingScreen.SetProgress(0.95f + 0.05f * progress);
		}

		protected void OnInitFinish () 
		{ 			
			initializationComplete = true;
		}

		protected override void OnUpdate ()
		{
			base.OnUpdate ();

			if(loadingComplete)
			{
				if(!initializationStarted)
				{
					initializationStarted = true;

					Delayed.Call(0.01f, delegate
					{
						SceneInitializer initializer = GameObject.FindObjectOfType<SceneInitializer>();

						if(initializer != null)
						{
							Debug.Log("Initializer Found for this scene!");

							// onProgress is an Action<float, long, long>, so this binds the
							// three-argument overload, which passes progress to the screen without
							// band scaling.
							initializer.onProgress += OnInitProgress;
							initializer.onFinish += OnInitFinish;

							initializer.StartInitialization();
						}
						else
						{	
							Debug.Log("Initializer Not Found for this scene!");
							OnInitProgress(1f);
							initializationComplete = true;
						}
					});
				}

				if(initializationComplete)
				{	
					// Maps elapsed time into the last band: 1 second into a 2-second minimum shows
					// 0.95 + 0.05 * 0.5 = 0.975.
					OnWaitProgress((Time.time - loadTimeStart) / minLoadingTime);

					if(!audioListenersFixed)
					{
						// Done once: listeners in the active scene are enabled and all others
						// disabled.
						ToggleAudioListeners(true);

						audioListenersFixed = true;
					}

					if(Time.time - loadTimeStart > minLoadingTime)
					{
						// Cleared first, so this block, the unload and the transition run only
						// once.
						loadingComplete = false;


						ToggleAudioListeners(false);
						SceneManager.UnloadScene(loadingSceneName);
						
						onComplete.Perform();
					}
				}
			}
		}

		protected void ToggleAudioListeners(bool useLoadingSceneListener)
		{
			AudioListener[] listeners = GameObject.FindObjectsOfType<AudioListener>();

			for(int i = 0; i < listeners.Length; i++)
			{
				// A listener is enabled if its scene is the active one and the flag is true, or if
				// it lies in another scene and the flag is false.
				listeners[i].enabled = listeners[i].gameObject.scene == SceneManager.GetActiveScene() ? useLoadingSceneListener : !useLoadingSceneListener;
			}
		}



		protected override void OnExit()
		{
			base.OnExit ();
		}
	}
}
