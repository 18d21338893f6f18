/*
 * Tweens the local position from startPosition to endPosition; unlike the other tweens, progress
 * above 1 overshoots past the end point.
 */
using UnityEngine;

public class TweenTransformPosition : TweenBase 
{
	public Vector3 startPosition;
	
	public Vector3 endPosition;
	
	protected Transform _transform;
	
	protected Vector3 cached;
	
	protected override void Init()
	{
		base.Init();
		this._transform = this.GetComponent<Transform>();
	}
	
	protected override void UpdateValue(float percent)
	{
		this._transform.localPosition = Lerp(startPosition, endPosition, percent);
	}
	
	/// <summary>
	/// Above 1 the result extrapolates along the same line: start (0,0,0), end (10,0,0) and
	/// progress 1.2 give (12,0,0). Below 0, Vector3.Lerp clamps, so the value stays at start.
	/// </summary>
	protected	Vector3 Lerp(Vector3 start, Vector3 end, float progress)
	{
		if (progress > 1)
			return start + (end - start) * progress;
		else
			return Vector3.Lerp(start, end, progress);
	}
	
	[ContextMenu("Cache Current Value as START Value")]
	public override void CacheCurrentAsStartValue()
	{
		Init();
		this.startPosition = this._transform.localPosition;
	}
	[ContextMenu("Cache Current Value as FINISH Value")]
	public override void CacheCurrentAsFinishValue()
	{
		Init();
		this.endPosition = this._transform.localPosition;
	}
	
	[ContextMenu("Cache Value for preview")]
	public override void CacheForPreview()
	{
		Init();
		this.cached = this._transform.localPosition;
	}
	
	[ContextMenu("Restore value after preview")]
	public override void RestoreAfterPreview()
	{
		Init();
		this._transform.localPosition = this.cached;
	}
}
