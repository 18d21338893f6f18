/*
 * Base for manifest loaders: StartLoading runs the subclass's StartLoadingInternal as a coroutine
 * on this component, and the default Init only logs an error.
 */
using System;
using GarraVel.Debugging;
using UnityEngine;
using UnityEngine.Networking;


namespace GarraVel.AssetBundles
{
	public abstract class AssetBundleManifestLoadOperation : AssetBundleOperation
	{
		public override Coroutine StartLoading()
		{
			return StartCoroutine(StartLoadingInternal());
		}

        protected virtual void Init(string url, System.Action<IAssetBundle> onSuccess = null, System.Action<string> onFail = null)
        {
            Debug.LogError(this.GetDebugName()+"Init -> Method probably not needed!");
        }
	}
}
