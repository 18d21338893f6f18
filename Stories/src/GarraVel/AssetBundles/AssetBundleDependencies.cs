using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace GarraVel.AssetBundles
{
	/// <summary>
	/// This component doesn't unload any AB's
	/// But it loads bundles only when LoadDependencies is called, or when awake, if startOnInit.
	/// This will allow us to have some hard dependencies in a hierarchy, those will be loaded or unloaded with the object.
	/// The reason for that is sometimes we create objects before we know their dependencies, without injecting multiple bundle access points by copy-paste.
	/// </summary>
	public class AssetBundleDependencies : MonoBehaviour, IAssetBundleDependencies
	{
		/// <summary>
		/// Firstly init is called, init initializes reference.
		/// </summary>
		[SerializeField] protected bool startOnInit;

		/// <summary>
		/// A null list makes every dependency check and load throw.
		/// </summary>
		[SerializeField] protected List<string> dependencies;

		protected IAssetBundleManager _abm;

		protected bool _areLoading;

		public event EventHandler<BundlesEventArgs> BundlesLoaded;
		/// <summary>
		/// Firstly bundles dependencies loaded
		/// * then childs loaded
		/// * then onComplete called.
		/// </summary>
		public virtual void OnDependenciesLoaded()
		{
			if (BundlesLoaded != null)
			{
				BundlesLoaded(this, new BundlesEventArgs() { bundleNames = dependencies });
			}
		}

		public event EventHandler<BundlesEventArgs> BundlesUnloaded;

		public virtual void OnDependenciesUnloaded()
		{
			if (BundlesUnloaded != null)
				BundlesUnloaded(this, null);
		}

		public virtual IList<string> Dependencies { get { return dependencies; } }

		public virtual IAssetBundleManager AssetBundleManager { get { return _abm; } }

		public virtual bool AreLoading
		{
			get
			{
				// Loading counts as ongoing while any child is still loading.
				for (int i = 0; i < Childs.Count; i++)
				{
					if (Childs[i].AreLoading)
						return true;
				}

				return _areLoading;
			}
		}

		public virtual bool AreLoadedOrLoading { get {  return AreDependenciesLoaded || _areLoading; } }

		public virtual bool AreDependenciesLoaded
		{
			get
			{
				for (int i = 0; i < dependencies.Count; i++)
				{
					if (!AssetBundleManager.IsBundleLoaded(dependencies[i]))
						return false;
				}
				// Childs never returns null, so this check does not end the walk early; a null
				// serialized childs list throws inside Childs instead.
				if (Childs == null)
					return true;

				for (int i = 0; i < Childs.Count; i++)
				{
					var child = Childs[i];
					if (!child.AreDependenciesLoaded)
						return false;
				}

				return true;
			}
		}

		public virtual bool ArePossibleDependenciesLoaded
		{
			get
			{
				// Set when some unloaded bundle is not cached, that is, it still has to be
				// downloaded.
				bool dependenciesCached = false;
				// allow some dependencies to be available
				for (int i = 0; i < dependencies.Count; i++)
				{
					if (!AssetBundleManager.IsBundleLoaded(dependencies[i]))
					{
						// An unloaded bundle that is in the cache returns false at once; uncached
						// ones are only flagged.
						if (!AssetBundlesDownloader.IsCached(AssetBundleManager, dependencies[i]))
							dependenciesCached = true;
						// this bundle is found in the cache but wasn't loaded
						else return false; // need to load cache
					}
				}

				// Any uncached dependency returns true before children are checked.
				if (dependenciesCached) return true; // needs download

				if (Childs == null)
					return true;

				for (int i = 0; i < Childs.Count; i++)
				{
					var child = Childs[i];
					if (!child.ArePossibleDependenciesLoaded)
						return false;
				}

				return true;
			}
		}

		public virtual bool IsAnyLoaded
		{
			get
			{
				for (int i = 0; i < dependencies.Count; i++)
				{
					if (AssetBundleManager.IsBundleLoaded(dependencies[i]))
					{
						return true;
					}
				}
				if (Childs == null)
					return false;
				for (int i = 0; i < Childs.Count; i++)
				{
					var child = Childs[i];
					if (child.IsAnyLoaded)
						return true;
				}
				return false;
			}
		}


		/// <summary>
		/// The manager must be set before LoadDependencies, which calls into it.
		/// </summary>
		public virtual void Init(IAssetBundleManager abm)
		{
			_abm = abm;
			if (startOnInit)
			{
				LoadDependencies();
			}
		}

		/// <summary>
		/// We can initialize asset bundle dependencies without a AssetBundleManager.
		/// But we can't load bundles without it.
		/// </summary>
		public virtual bool IsInitialized { get { return AssetBundleManager != null; } }

		[SerializeField]
		private List<AssetBundleDependencies> childs;
		private IList<IAssetBundleDependencies> _childs;
		private IAssetBundleDependencies[] _childsArr;

		public virtual IList<IAssetBundleDependencies> Childs
		{
			get
			{
				if (_childs == null)
				{
					_childs = new List<IAssetBundleDependencies>();
					// Built once from the serialized list; later edits to childs are not seen.
					foreach (var child in childs)
					{
						_childs.Add(child);
					}
				}
				return _childs;
			}
		}

		public virtual IAssetBundleDependencies[] ChildsArr
		{
			get
			{
				var list = Childs;
				// A new array is allocated on every read.
				_childsArr = new IAssetBundleDependencies[list.Count];
				for (int i = 0; i < list.Count; i++)
				{
					_childsArr[i] = list[i];
				}
				return _childsArr;
			}
		}

		public virtual Coroutine LoadDependencies()
		{
			// Returns null when nothing has to be started, so callers that yield on the result
			// continue at once.
			if (AreLoadedOrLoading)
			{
				return null;
			}
			var notLoadedBundles = GetDependenciesNotLoaded();

			if (notLoadedBundles == null || notLoadedBundles.Count == 0)
			{
				return StartCoroutine(LoadChildsDependencies());
			}
			return StartCoroutine(LoadDependenciesInternal(notLoadedBundles));
		}

		private IEnumerator LoadChildsDependencies()
		{
			foreach (IAssetBundleDependencies child in Childs)
			{
				yield return child.LoadDependencies();
			}
		}

		protected virtual List<string> GetDependenciesNotLoaded()
		{
			var notLoadedBundles = new List<string>();
			foreach (var depName in dependencies)
			{
				// Bundles already being loaded elsewhere are skipped to avoid a second concurrent
				// load of the same bundle.
				if (!AssetBundleManager.IsBundleLoaded(depName) &&
				!AssetBundleManager.IsBundleBeingLoaded(depName))
				{
					notLoadedBundles.Add(depName);
				}
			}
			return notLoadedBundles;
		}

		protected virtual IEnumerator LoadDependenciesInternal(List<string> deps)
		{
			_areLoading = true;
			AssetBundleLoadQueueOperation queueOperation = AssetBundleManager.LoadBundlesWithQueue<AssetBundleLoadQueueOperation>(deps);

			// _areLoading is cleared only after the queue finishes, whether it succeeded or
			// failed.
			yield return queueOperation.WaitUntilDone();
			_areLoading = false;

			queueOperation.Destroy();
			// Children are loaded only after this object's own bundles load without error, and one
			// after another.
			if (string.IsNullOrEmpty(queueOperation.error))
			{
				OnDependenciesLoaded();

				if (Childs != null)
				{
					foreach (IAssetBundleDependencies dependencies in Childs)
					{
						yield return dependencies.LoadDependencies();
					}
				}
			}
		}

		public virtual void UnloadDependencies(bool unloadAssets = false)
		{
			// Returns early without raising BundlesUnloaded when nothing is loaded.
			if (!IsAnyLoaded)
				return;
			for (int i = 0; i < dependencies.Count; i++)
			{
				if (AssetBundleManager.IsBundleLoaded(dependencies[i]))
				{
					AssetBundleManager.UnloadBundle(dependencies[i], unloadAssets);
				}
			}

			if (Childs != null)
				for (int i = 0; i < Childs.Count; i++)
				{
					var child = Childs[i];
					// Children always unload with false, whatever unloadAssets was passed here.
					child.UnloadDependencies(false);
				}


			OnDependenciesUnloaded();
		}

		/// <summary>
		/// Waits until bundles are completely loaded.
		/// </summary>
		public virtual IEnumerator WaitUntilDone()
		{
			while (_areLoading)
			{
				yield return null;
			}
		}

		Transform IAssetBundleDependencies.transform
		{
			get { return base.transform; }
		}
	}

	public class BundlesEventArgs : EventArgs
	{
		public IList<string> bundleNames;
	}
}
