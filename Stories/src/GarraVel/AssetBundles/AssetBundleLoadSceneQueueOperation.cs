/*
 * Queue variant whose last bundle must contain scenes. A step fails when the loaded operation has
 * no bundle, not by its error text, and on failure the lists are kept. When the final bundle has
 * no scene paths, onFail runs and then an exception ends the coroutine without IsDone being set.
 */
using System.Collections;
using GarraVel.Debugging;
using UnityEngine;

namespace GarraVel.AssetBundles
{
	public class AssetBundleLoadSceneQueueOperation : AssetBundleLoadQueueOperation
	{
		protected override IEnumerator StartLoadingInternal()
		{
			_currentOperation = _queueOperations[0];
			yield return _currentOperation.StartLoading();

			// The load result is checked for errors before the queue moves on; as in the base
			// queue, every operation still waiting gets onFail.
			if (_currentOperation.assetBundle == null)
			{
				error = this.GetDebugName() + "LoadScene, bundle failed to load.";
				IsDone = true;
				for (int i = 1, cnt = _queueOperations.Count; i < cnt; i++)
				{
					if (_queueOperations[i].onFail != null)
						_queueOperations[i].onFail("queue break because: " + error);
				}
				if (onFail != null)
					onFail(error);
				yield break;
			}
			_queueOperations.RemoveAt(0);
			_operationsFinished.Add(_currentOperation);

			if (_queueOperations.Count == 0)
			{
				var bundle = _currentOperation.assetBundle;

				string[] scenesPaths = bundle.GetAllScenePaths();
				if (scenesPaths == null || scenesPaths.Length == 0)
				{
					if (onFail != null)
						onFail("Bundle: " + bundle.name + " doesn't contain any scenes!");
					throw new UnityException(this.GetDebugName() + "LoadScene, no scenePaths in bundle: " + bundle.name + "");
				}

				IsDone = true;

				if (onSuccess != null)
					onSuccess.Invoke(_currentOperation.assetBundle);
				yield break;
			}
			// Starts a new coroutine for the next head and waits on it, so each queued bundle adds
			// one nesting level.
			yield return StartLoading();
		}

		/// <summary>
		/// Returns the base queue progress unchanged.
		/// </summary>
		public override float GetDownloadProgress()
		{
			float p = base.GetDownloadProgress();
			return p;
		}
	}
}
