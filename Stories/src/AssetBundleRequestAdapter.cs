/*
 * Puts Unity's AssetBundleRequest behind IAssetBundleRequest, alongside a simulated request that
 * is already finished and serves an asset array passed in directly, so callers can wait on either
 * the same way.
 */
using GarraVel;
using GarraVel.AssetBundles;
using UnityEngine;

public class AssetBundleRequestAdapter : IAssetBundleRequest
{
	private AssetBundleRequest _request;

	public AssetBundleRequestAdapter(AssetBundleRequest request)
	{
		this._request = request;
	}

	public Object[] allAssets { get { return _request.allAssets; } }
	public Object asset { get { return _request.asset; } }
	public bool isDone { get { return _request.isDone; } }
	public float progress { get { return _request.progress; } }
	public int priority { get { return _request.priority; } set { _request.priority = value; } }
	public bool allowSceneActivation { get { return _request.allowSceneActivation; } set { _request.allowSceneActivation = value; } }
}

public class AssetBundleRequestSimulated : IAssetBundleRequest
{
	private Object[] _allAssets;
	private int _priority;
	private bool _allowSceneActivation = true;
	/// <summary>
	/// Nothing in the class changes progress, so isDone is always true and callers waiting on it
	/// finish at once.
	/// </summary>
	private float _progress = 1;

	public AssetBundleRequestSimulated(Object[] assets)
	{
		this._allAssets = assets;
	}

	public Object[] allAssets { get { return _allAssets; } }
	/// <summary>
	/// Returns the first element, so an empty array throws IndexOutOfRangeException.
	/// </summary>
	public Object asset { get { return _allAssets[0]; } }
	public bool isDone { get { return _progress >= 1; } }
	public float progress { get { return _progress; } }
	public int priority { get { return _priority; } set { _priority = value; } }
	public bool allowSceneActivation { get { return _allowSceneActivation; } set { _allowSceneActivation = value; } }
}
