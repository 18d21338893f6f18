/*
 * Loads a scene additively in the background and reports progress and completion through two
 * callbacks. Load resets the finished flag, builds the loading coroutine and defers its start
 * through Delayed.Call. The coroutine then polls the AsyncOperation each frame until the scene is
 * active.
 */
using System;
using System.Collections;
using GarraVel;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AppTemplateMaxi
{
	class AsyncSceneLoadingComponent : MonoBehaviour
	{
		protected IEnumerator loadingThread;
		protected bool loadingFinished;
		protected bool loadingComplete;

		public Action<float> onLoadingProgress;
		public Action onLoadingComplete;

		public void Load( string sceneName )
		{
			loadingComplete = false;
			loadingThread = LoadAddietevly(sceneName);
			Delayed.Call(0.1f, StartAdditiveSceneLoading);
		}

		protected void StartAdditiveSceneLoading()
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null. That
			// can happen here because the start is deferred until after Load returns.
			if (this == null)
			{
				Debug.LogError("ASYNC SCENE LOADING COMPONENT IS NULL - CANT LOAD SCENE ANYMORE");
				return;
			}

			 StartCoroutine(loadingThread);

		}

		private IEnumerator LoadAddietevly(string sceneName)
		{
			AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			ao.allowSceneActivation = false;
			Debug.Log("ASYNC SCENE LOADING COMPONENT - LOADING ADDIETEVLY");

			while (!loadingComplete)
			{
				// Unity holds progress at 0.9 while activation is switched off, so dividing by 0.9
				// maps that point to 1. For example, a raw 0.45 becomes 0.5.
				float progress = Mathf.Clamp01(ao.progress/0.9f);

				if (onLoadingProgress != null) //We use next a fake progress clamped in the range 0.9 in order to simulate a wait in the screen progress bar
					onLoadingProgress.Invoke(Mathf.Min(progress, 0.9f));


				if (ao.progress >= 0.9f)
				{
					Debug.Log("ASYNC SCENE LOADING COMPONENT - LOADING COMPLETE: " + ao.progress);
					ao.allowSceneActivation = true;
				}

				if (ao.isDone)
				{
					if (onLoadingComplete != null)
						onLoadingComplete.Invoke();

					loadingComplete = true;
				}

				yield return new WaitForEndOfFrame();
			}
		}
	  
	}
}
