/*
 * Exposes a Unity AssetBundle through the IAssetBundle interface. Synchronous calls pass straight
 * through to the wrapped bundle. Asynchronous calls wrap the engine's request in an
 * AssetBundleRequestAdapter or AsyncOperationAdapter. Scene loading goes through SceneManager
 * instead of the bundle, so the scene must already be available to the engine.
 */
namespace GarraVel.AssetBundles
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class AssetBundleAdapter : IAssetBundle
    {
        /// <summary>
        /// Unload is the only member that tolerates a null bundle; every other member dereferences
        /// it directly.
        /// </summary>
        protected AssetBundle _assetBundle;
        private string _name;

        public AssetBundleAdapter(AssetBundle ab)
        {
            this._assetBundle = ab;
        }

        #region IAssetBundle implementation

        public string[] GetAllAssetNames()
        {
            return this._assetBundle.GetAllAssetNames();
        }

        public string[] GetAllScenePaths()
        {
            return this._assetBundle.GetAllScenePaths();
        }

        public Object LoadAsset(string name)
        {
            return this._assetBundle.LoadAsset(name);
        }

        public Object LoadAsset(string name, System.Type type)
        {
            return this._assetBundle.LoadAsset(name, type);
        }

        public T LoadAsset<T> (string name) where T : Object
        {
            return this._assetBundle.LoadAsset<T>(name);
        }

        public IAssetBundleRequest LoadAssetAsync(string name)
        {
            // A new adapter is created on each call, so two calls for the same asset return
            // separate request objects.
            return new AssetBundleRequestAdapter(this._assetBundle.LoadAssetAsync(name));
        }

        public IAssetBundleRequest LoadAssetAsync(string name, System.Type type)
        {
            return new AssetBundleRequestAdapter(this._assetBundle.LoadAssetAsync(name, type));
        }

        public IAssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequestAdapter(this._assetBundle.LoadAssetAsync<T>(name));
        }

        public IAssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            return new AssetBundleRequestAdapter(this._assetBundle.LoadAllAssetsAsync<T>());
        }

        /// <summary>
        /// Forwards to the wrapped bundle's name, so a rename is seen by anything that holds the
        /// same AssetBundle.
        /// </summary>
        public string name
        {
            get
            {
                return this._assetBundle.name;
            }
            set
            {
                this._assetBundle.name = value;
            }
        }

        /// <summary>
        /// Passing true also destroys objects already loaded from the bundle; false keeps them
        /// alive after the bundle is released.
        /// </summary>
        public virtual void Unload(bool unloadAssets)
        {
            if (this._assetBundle != null)
            {
                this._assetBundle.Unload(unloadAssets);
            }
        }

        public void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            SceneManager.LoadScene(sceneName, mode);
        }

        public IAsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return new AsyncOperationAdapter(SceneManager.LoadSceneAsync(sceneName, mode));
        }
        #endregion IAssetBundle implementation
    }
}
