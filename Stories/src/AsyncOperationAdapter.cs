/*
 * Same adapter-and-simulation pair as for bundle requests, but for a plain AsyncOperation: the
 * adapter forwards every member to Unity's operation, while the simulated one reports a finished
 * state without doing any work.
 */
using GarraVel;
using GarraVel.AssetBundles;
using UnityEngine;

public class AsyncOperationAdapter : IAsyncOperation
{
	private AsyncOperation _asyncOperation;

	public AsyncOperationAdapter(AsyncOperation asyncOperation)
	{
		this._asyncOperation = asyncOperation;
	}

	public bool isDone { get { return _asyncOperation.isDone; } }
	public float progress { get { return _asyncOperation.progress; } }
	public int priority { get { return _asyncOperation.priority; } set { _asyncOperation.priority = value; } }
	public bool allowSceneActivation { get { return _asyncOperation.allowSceneActivation; } set { _asyncOperation.allowSceneActivation = value; } }
}

public class AsyncOperationSimulated : IAsyncOperation
{
	private Object[] _allAssets;
	private int _priority;
	/// <summary>
	/// Never changed after construction, so isDone is always true and progress stays at 1.
	/// </summary>
	private float _progress = 1;
	private bool _allowSceneActivation = true;
	public bool isDone { get { return _progress >= 1;} }
	public float progress { get { return _progress; } }
	public int priority { get { return _priority; } set { _priority = value; } }
	public bool allowSceneActivation { get { return true; } set { _allowSceneActivation = value; } }
}
