/*
 * MonoBehaviour base for bundle load operations. CreateOperation builds a GameObject that survives
 * scene loads, adds the component and stores the bundle name, config and callbacks. The caller
 * then runs StartLoading and can wait on WaitUntilDone. Subclasses finish through OnSuccess or
 * OnFail, or by setting IsDone themselves, and Destroy removes the whole GameObject.
 */
using System;
using System.Collections;
using GarraVel.Debugging;
using UnityEngine;
using UnityEngine.Networking;

namespace GarraVel.AssetBundles
{
    public abstract class AssetBundleOperation : MonoBehaviour
    {
        public System.Action<IAssetBundle> onSuccess;
        public System.Action<string> onFail;

        public string error {get; protected set;}
        public IAssetBundle assetBundle {get; protected set;}
        public bool IsDone {get; protected set;}

        public string bundleName {get; protected set;}

        public AssetBundlesConfig config {get; protected set;}
        public AssetBundlesConfig.AssetBundleConfigEntry entry {get; protected set;}

        public abstract Coroutine StartLoading();
        protected abstract IEnumerator StartLoadingInternal();

        protected virtual void InitInernally
		(
			string bundleName,
			AssetBundlesConfig config,
			System.Action<IAssetBundle> onSuccess,
            System.Action<string> onFail
		)
		{
            this.config = config;
            this.bundleName = bundleName;
			this.onSuccess = onSuccess;
			this.onFail = onFail;
		}

        /// <summary>
        /// Polls IsDone once per frame, so it only ends if the subclass sets IsDone on every path.
        /// </summary>
        public IEnumerator WaitUntilDone()
        {
            while (!IsDone) yield return null;
        }

        public virtual void Destroy()
        {
            Destroy(gameObject);
        }

        public static T CreateOperation<T>(string bundleName, AssetBundlesConfig config, System.Action<IAssetBundle> onSuccess = null, System.Action<string> onFail = null) where T : AssetBundleOperation
        {
            // The object name joins the type and bundle name, e.g.
            // "_AssetBundleSmartLoadOperation_ui" for bundle "ui".
            GameObject operationGameObject = new GameObject("_"+typeof(T).Name+"_"+bundleName);
            DontDestroyOnLoad(operationGameObject);
            T op = operationGameObject.AddComponent<T>();
            op.InitInernally(bundleName, config, onSuccess, onFail);

            return op;
        }

        protected void OnSuccess(IAssetBundle assetBundle)
        {
            // IsDone is set before the callback runs, so a callback may already call Destroy on
            // subclasses that refuse unfinished operations.
            IsDone = true;
            this.assetBundle = assetBundle;

            if (onSuccess != null)
                onSuccess(assetBundle);
        }

        protected void OnFail(string error)
        {
            IsDone = true;
            this.error = error;

            if (onFail != null)
                onFail(error);
        }
    }
}
