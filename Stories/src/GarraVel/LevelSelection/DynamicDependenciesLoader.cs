/*
 * Base class for loaders that hold an asset-bundle manager and a dependencies object. Init stores
 * the manager, which makes IsInitialized true; PerformUpdate then succeeds and sets
 * hasStartedUpdating for subclasses. IsLoading reports false when Dependencies is null, while
 * AreLoaded and PossibleAreLoaded read Dependencies directly.
 */
using GarraVel.AssetBundles;
using UnityEngine;

namespace GarraVel.LevelSelection
{
    public abstract class DynamicDependenciesLoader : MonoBehaviour, IDynamicDependencies
    {
        public abstract IAssetBundleDependencies Dependencies { get; }

        protected IAssetBundleManager abm;
        protected bool hasStartedUpdating;

        public virtual void Init(IAssetBundleManager abm, int levelIndex)
        {
            this.abm = abm;
        }

        public virtual bool IsInitialized => abm != null;

        /// <summary>
        /// Subclasses call this first and stop when it returns false.
        /// </summary>
        public virtual bool PerformUpdate()
        {
            if (!IsInitialized)
            {
                return false;
            }
            hasStartedUpdating = true;
            return true;
        }

        public virtual bool IsLoading
        {
            get
            {
                if (Dependencies == null)
                {
                    return false;
                }
                return Dependencies.AreLoading;
            }
        }

        public virtual bool AreLoaded => Dependencies.AreDependenciesLoaded;

        public virtual bool PossibleAreLoaded => Dependencies.ArePossibleDependenciesLoaded;


    }
}
