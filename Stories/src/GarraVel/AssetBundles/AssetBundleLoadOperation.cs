using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;


namespace GarraVel.AssetBundles
{
	public abstract class AssetBundleLoadOperation : AssetBundleOperation
	{
		protected const float _CheckDependencyDelay = 0.15f;

		/// <summary>
		/// Hash is used to download from backend if new version was provided.
		/// </summary>
		protected UnityEngine.Hash128 _hash;
		protected AssetBundleLoadOperation[] _depOperations;

		public abstract float GetDownloadProgress();

		/// <summary>
		/// These are only bundle dependencies needed to load scenes, etc, and can be skipped, may refactor.
		/// </summary>
		public AssetBundleLoadOperation[] depOperations
		{
			get { return _depOperations; }
		}

		/// <summary>
		/// Sets the hash, the dependency operations and the parent.
		/// </summary>
		/// <param name="depOperations">These are dependencies,
		/// we check it's operation callbacks on PreLoading, and if all done, load this bundle. Once bundle downloaded we set isDone and call callbacks</param>
		/// <param name="parent">This gameObject is child of another component, so all these requests are destroyed on disable, ...</param>
		public  virtual void Init(UnityEngine.Hash128 hash, AssetBundleLoadOperation[] depOperations = null, Transform parent = null)
		{
			this._hash = hash;
			this._depOperations = depOperations;
			// Parenting ties the operation's lifetime to parent.
			this.transform.SetParent(parent);
		}

		public override Coroutine StartLoading()
		{
			return StartCoroutine(StartLoadingInternal());
		}

		public virtual void SetDependentOperations(AssetBundleLoadOperation[] depOperations)
		{
			this._depOperations = depOperations;
		}

		/// <summary>
		/// Be sure you have executed Initialize()
		/// </summary>
		public virtual bool AreDependenciesDownloaded()
		{
			if (_depOperations == null)
				return true;

			foreach (AssetBundleLoadOperation operation in _depOperations)
			{
				if (!operation.IsDone)
				{
					return false;
				}
			}

			return true;
		}

		public virtual void WaitForDependenciesDownloaded(Action onFinish)
		{
			StartCoroutine(WaitForDepsDownloadedCoroutineInternal(onFinish));
		}

		protected virtual IEnumerator WaitForDepsDownloadedCoroutineInternal(Action onFinish)
		{
			while (!AreDependenciesDownloaded())
			{
				yield return null;
			}
			onFinish.Invoke();
		}

		public float GetDownloadProgressWithDependencies(bool includeDependencies = true)
		{
			List<AssetBundleLoadOperation> all = new List<AssetBundleLoadOperation> ();
			all.Add (this);
			// The shared list skips operations already seen, so diamond-shaped dependencies are
			// counted once.
			this.GetAllDependencies (ref all, true);

			float p = 0;
			foreach(var op in all)
			{
				p += op.GetDownloadProgress ();
			}
			// Example: this op at 0.5 and one dependency at 1 give 0.75.
			p /= all.Count;

			return p;
		}

		public void GetAllDependencies(ref List<AssetBundleLoadOperation> operations, bool recursively)
		{
			if (_depOperations == null)
				return;

			foreach(var depOp in _depOperations)
			{
				if(operations.Contains( depOp))
					continue;

				operations.Add(depOp);

				if(recursively)
					depOp.GetAllDependencies(ref operations, recursively);
			}
		}
	}
}
