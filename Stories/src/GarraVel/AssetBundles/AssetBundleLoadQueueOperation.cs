/*
 * Runs a list of load operations one after another in a coroutine. Each step starts the head of
 * the queue and waits for it; then it either stops on that operation's error, or moves the
 * operation to the finished list and starts itself again for the next one. On a failure every
 * operation still waiting gets onFail, both lists are cleared and the queue's own onFail receives
 * the error. On success onSuccess receives only the last operation's bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarraVel.Debugging;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace GarraVel.AssetBundles
{
	/// <summary>
	/// Operations are done in order, the next starts only when onComplete is called.
	/// We can wait for completion using WaitUntilDone()
	/// </summary>
	public class AssetBundleLoadQueueOperation : AssetBundleOperation
	{
		protected AssetBundleLoadOperation _currentOperation;

		protected List<AssetBundleLoadOperation> _queueOperations = new List<AssetBundleLoadOperation>();

		protected List<AssetBundleLoadOperation> _operationsFinished = new List<AssetBundleLoadOperation>();

		public List<AssetBundleLoadOperation> queueOperations { get { return _queueOperations; } }

		public virtual void Enqueue(AssetBundleLoadOperation operation)
		{
			// Duplicates are skipped, so an operation added twice still loads once.
			if (_queueOperations.Contains(operation))
			{
				return;
			}
			_queueOperations.Add(operation);
		}

		public override Coroutine StartLoading()
		{
			return StartCoroutine(StartLoadingInternal());
		}

		public virtual List<IAssetBundle> GetAllLoadedAssetBundles()
		{
			var bundles = new List<IAssetBundle>();
			foreach (AssetBundleLoadOperation loadOperation in _operationsFinished)
			{
				bundles.Add(loadOperation.assetBundle);
			}
			return bundles;
		}

		protected override IEnumerator StartLoadingInternal()
		{
			// An empty queue throws here, so at least one operation must be enqueued before
			// StartLoading.
			_currentOperation = _queueOperations[0];
			yield return _currentOperation.StartLoading();
			if (!string.IsNullOrEmpty(_currentOperation.error))
			{
				error = _currentOperation.error;
				IsDone = true;

				_currentOperation = null;
				for (int i = 1, cnt = _queueOperations.Count; i < cnt; i++)
				{
					var operation = _queueOperations[i];
					if (operation.onFail != null)
					{
						operation.onFail("queue break because: " + error);
					}
				}

				_queueOperations.Clear();
				_operationsFinished.Clear();

				if (onFail != null)
				{
					onFail(error);
				}
				yield break;
			}

			_queueOperations.RemoveAt(0);
			_operationsFinished.Add(_currentOperation);

			if (_queueOperations.Count == 0)
			{
				IsDone = true;
				if (onSuccess != null)
					onSuccess.Invoke(_currentOperation.assetBundle);
				yield break;
			}

			yield return StartLoading();
		}

		/// <summary>
		/// Returns completion of the queue, from 0 to 1.
		/// </summary>
		public virtual float GetDownloadProgress()
		{
			float p = 0;
			foreach (var operation in _queueOperations)
			{
				p += operation.GetDownloadProgress();
			}
			p += _operationsFinished.Count;

			// Finished operations count 1 each: one finished plus two queued at 0.5 and 0 gives
			// (1+0.5+0)/3 = 0.5. With both lists empty this is 0/0, which is NaN.
			p /= _queueOperations.Count + _operationsFinished.Count;
			return p;
		}
	}
}
