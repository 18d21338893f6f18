/*
 * Coordinates a list of dynamic dependency loaders as one unit. Init hands the asset-bundle
 * manager and level index to every loader, and once initialized, PerformUpdate forwards to each
 * non-null loader. Update calls PerformUpdate every frame. Further updates can be triggered on
 * Awake, Start or OnEnable through flags, or when the target transform moves. An update requested
 * before Init is remembered in updateRequest and retried by PerformRequestCheck in later
 * callbacks. IsLoading, AreLoaded and PossibleAreLoaded combine the loaders' states.
 */
using System;
using System.Collections.Generic;
using GarraVel.AssetBundles;
using UnityEngine;

namespace GarraVel.LevelSelection
{
    public class SceneryLoadManager : MonoBehaviour, IDynamicDependenciesLoader, IDynamicDependencies
    {
        [SerializeField] protected bool updateOnFirstUpdate = true;
        [SerializeField] protected bool updateWhenTargetTransform;
        [SerializeField] protected bool updateOnEnable;
        [SerializeField] protected bool updateOnAwake;
        [SerializeField] protected bool updateAtStart;
        [SerializeField] protected bool updateOnUpdate;
        [SerializeField] protected Transform target;
        [SerializeField] protected List<DynamicDependenciesLoader> dynamicDependencies = new List<DynamicDependenciesLoader>();
        /// <summary>
        /// Last seen target position. Because it starts at zero, a target that begins at the origin
        /// does not trigger an update until it moves.
        /// </summary>
        protected Vector3 prevTargetPosition = Vector3.zero;
        /// <summary>
        /// Set when PerformUpdate runs before Init, so that a later callback can retry the update.
        /// </summary>
        protected bool updateRequest;
        private int updateCounter;
        protected List<IDynamicDependencies> _dynamicDependencies;

        protected IAssetBundleManager abm;

        /// <summary>
        /// Copied lazily from the serialized list. An empty copy is rebuilt on every access, so
        /// loaders added to the serialized list are picked up only while the copy is empty.
        /// </summary>
        public List<IDynamicDependencies> DynamicDependencies
        {
            get
            {
                if (_dynamicDependencies == null || _dynamicDependencies.Count == 0)
                {
                    _dynamicDependencies = new List<IDynamicDependencies>();
                    for (int i = 0; i < dynamicDependencies.Count; i++)
                    {
                        var dep = dynamicDependencies[i];
                        _dynamicDependencies.Add(dep);
                    }
                }

                return _dynamicDependencies;
            }
        }

        /// <summary>
        /// Also initializes each loader, so after this call PerformUpdate reaches them and any
        /// pending request can succeed.
        /// </summary>
        public virtual void Init(IAssetBundleManager abm, int levelIndex)
        {
            this.abm = abm;
            foreach (var d in DynamicDependencies)
            {
                d.Init(abm, levelIndex);
            }
        }

        public virtual bool IsInitialized => abm != null;

        /// <summary>
        /// Before Init, the update only sets updateRequest. The check that follows clears it,
        /// retries and sets it again, so the request survives until Init.
        /// </summary>
        protected virtual void Awake()
        {
            if (updateOnAwake)
            {
                PerformUpdate();
            }

            PerformRequestCheck();
        }

        protected virtual void Start()
        {
            if (updateAtStart)
            {
                PerformUpdate();
            }

            PerformRequestCheck();
        }

        protected virtual void OnEnable()
        {
            if (updateOnEnable)
            {
                PerformUpdate();
            }

            PerformRequestCheck();
        }

        protected virtual void OnDisable()
        {
            updateCounter = 0;
        }

        /// <summary>
        /// Runs every frame regardless of the update flags; the target check and the request check
        /// follow.
        /// </summary>
        protected virtual void Update()
        {
            PerformUpdate();
            PerformTargetCheck();
            PerformRequestCheck();
        }

        protected virtual void LateUpdate()
        {
            PerformTargetCheck();
            PerformRequestCheck();
        }

        protected virtual void FixedUpdate()
        {
            PerformTargetCheck();
            PerformRequestCheck();
        }

        /// <summary>
        /// Acts only when updateWhenTargetTransform is set and target is assigned; any position
        /// change, however small, triggers an update.
        /// </summary>
        protected virtual void PerformTargetCheck()
        {
            if (updateWhenTargetTransform && target)
            {
                Vector3 position = target.position;
                if (prevTargetPosition != position)
                {
                    prevTargetPosition = position;
                    PerformUpdate();
                }
            }
        }

        protected virtual void PerformRequestCheck()
        {
            if (updateRequest)
            {
                updateRequest = false;
                PerformUpdate();
            }
        }

        /// <summary>
        /// Returns false and records a request when not initialized. Otherwise it clears the
        /// request, updates every non-null loader and returns true whatever their results.
        /// </summary>
        public virtual bool PerformUpdate()
        {
            if (IsInitialized)
            {
                updateRequest = false;

                for (int i = 0; i < DynamicDependencies.Count; i++)
                {
                    var d = DynamicDependencies[i];
                    if (d != null)
                    {
                        d.PerformUpdate();
                    }
                }

                return true;
            }
            updateRequest = true;
            return false;
        }

        public virtual bool IsLoading
        {
            get
            {
                for (int i = 0; i < DynamicDependencies.Count; i++)
                {
                    var d = DynamicDependencies[i];
                    if (d.IsLoading)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// This aggregate has no single dependencies object, so reading this always throws; use the
        /// loader list instead.
        /// </summary>
        public virtual IAssetBundleDependencies Dependencies
        {
            get
            {
                throw new NullReferenceException("This Getter is always empty, please do not use it in this implementation.");
            }
        }

        /// <summary>
        /// Every loader must report loaded, and an empty list gives true; PossibleAreLoaded follows
        /// the same rule.
        /// </summary>
        public virtual bool AreLoaded
        {
            get
            {
                for (int i = 0; i < DynamicDependencies.Count; i++)
                {
                    var d = DynamicDependencies[i];
                    if (!d.AreLoaded)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public virtual bool PossibleAreLoaded
        {
            get
            {
                for (int i = 0; i < DynamicDependencies.Count; i++)
                {
                    var d = DynamicDependencies[i];
                    if (!d.PossibleAreLoaded)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
