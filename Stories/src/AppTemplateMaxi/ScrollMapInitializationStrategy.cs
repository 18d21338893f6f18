/*
 * Loads the scroll map prefab from an asset bundle, instantiates it for a target scene and waits
 * for its dynamic assets before calling onFinish. Init either reuses an existing map or starts the
 * bundle load. OnUpdate must be called every frame, because it starts the load once the bundle
 * manager is initialized and detects when the map's dynamic dependencies are loaded. The
 * loadingState moves through INITIALIZE_BUNDLE_MANAGER, BUNDLE_LOADING, MAP_ASSETS_DYNAMIC_LOAD
 * and FINISHED, and the bundle callback moves it from loading to dynamic load.
 */
using System;
using System.Linq;
using GarraVel.AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;
using GarraVel.LevelSelection;

namespace AppTemplateMaxi
{
    public class ScrollMapInitializationStrategy
    {
        public enum ScrollMapLoadingState
        {
            INITIALIZE_BUNDLE_MANAGER,
            BUNDLE_LOADING,
            MAP_ASSETS_DYNAMIC_LOAD,
            FINISHED
        }

        private const string SCROLL_MAP_PREFAB_NAME = "scrollmap";

        public Action onFinish;
        public ScrollMap scrollMap;
        private bool unloadBundleOnEnd;
        private IAssetBundleManager assetBundleManager;
        private int levelIndex;
        private Scene targetScene;

        /// <summary>
        /// This starts at INITIALIZE_BUNDLE_MANAGER, the enum's default value, so OnUpdate polls
        /// the bundle manager until the load is started.
        /// </summary>
        private ScrollMapLoadingState _loadingState;
        public ScrollMapLoadingState loadingState { get { return _loadingState; } }

        public ScrollMapInitializationStrategy (IAssetBundleManager assetBundleManager, Scene targetScene, bool unloadBundleOnEnd)
        {
            this.unloadBundleOnEnd = unloadBundleOnEnd;
            this.assetBundleManager = assetBundleManager;
            this.targetScene = targetScene;
        }

        public void Init (int levelIndex)
        {
            this.levelIndex = levelIndex;

            // Once a map exists, a later call only reruns InitScrollMap with the new level. If the
            // bundle manager is not yet initialized on the first call, nothing happens here and
            // OnUpdate starts the load later.
            if (scrollMap == null)
            {
                if (this.assetBundleManager.IsInitialized)
                {
                    this.LoadBundle();
                }
            }
            else
            {
                this.InitScrollMap();
            }
        }

        protected void LoadBundle()
        {
            this.assetBundleManager.LoadBundle(
                "scrollmap/example/prefabs/scrollmap",
                this.OnScrollMapLoaded,
                null,
                GetDepEnum.NONE,
                true
            );

            // In BUNDLE_LOADING, OnUpdate has no case, so the next step comes only from
            // OnScrollMapLoaded.
            this._loadingState = ScrollMapLoadingState.BUNDLE_LOADING;
        }

        protected void OnScrollMapLoaded(IAssetBundle assetBundle)
        {
            var cams = GameObject.FindObjectsOfType<Camera> ();
            // The canvas is given the first camera found in the target scene, or null if that
            // scene has none.
            Camera camera = cams.FirstOrDefault (cam => cam.gameObject.scene == this.targetScene);

            var sceneNames = assetBundle.GetAllAssetNames();
            // The first asset whose name contains "scrollmap" is taken as the prefab.
            var sceneName = sceneNames.FirstOrDefault(name => name.Contains(SCROLL_MAP_PREFAB_NAME));

            var scrollMapPrefab = assetBundle.LoadAsset(sceneName) as GameObject;

            if (scrollMapPrefab == null)
            {
                Debug.LogError ("Scroll Map not found in Asset Bundle!");
            }

            this.scrollMap = GameObject.Instantiate(scrollMapPrefab).GetComponent<ScrollMap>();
            this.scrollMap.GetComponent<Canvas>().worldCamera = camera;

            // With unloadBundleOnEnd, the bundle is unloaded right after the instance is created.
            if (this.unloadBundleOnEnd)
                this.assetBundleManager.UnloadBundle("scrollmap/example/prefabs/scrollmap");

            this.InitScrollMap();
        }

        protected void InitScrollMap()
        {
            this._loadingState = ScrollMapLoadingState.MAP_ASSETS_DYNAMIC_LOAD;
            this.scrollMap.Init(this.levelIndex, this.assetBundleManager);
            this.scrollMap.InitUserIcon(this.levelIndex);
        }

        public void OnUpdate ()
        {
            switch (this.loadingState)
            {
                case ScrollMapLoadingState.INITIALIZE_BUNDLE_MANAGER:
                    {
                        if (this.assetBundleManager.IsInitialized)
                        {
                            this.LoadBundle();
                        }

                        break;
                    }

                case ScrollMapLoadingState.MAP_ASSETS_DYNAMIC_LOAD:
                    {
                        // onFinish fires only once: the state leaves MAP_ASSETS_DYNAMIC_LOAD in
                        // the same step, and FINISHED has no case.
                        if (this.scrollMap.DynamicDependenciesLoader.AreLoaded)
                        {
                            this._loadingState = ScrollMapLoadingState.FINISHED;

                            if (this.onFinish != null)
                                this.onFinish();
                        }

                        break;
                    }
            }
        }
    }

}
