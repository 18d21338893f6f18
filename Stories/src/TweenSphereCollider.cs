/*
 * Tweens a SphereCollider's radius between startRadius and endRadius, and disables this component
 * during Init when the object has no SphereCollider.
 */
using UnityEngine;

public class TweenSphereCollider : TweenBase 
{
	public float startRadius;
	
	public float endRadius;
	
	protected SphereCollider tweenCollider;
	
	protected float cached;
	
	protected override void Init()
	{
		base.Init();
		this.tweenCollider = this.GetComponent<SphereCollider>();
		if(tweenCollider == null)
		{
			this.enabled = false;
			return;
		}
	}

	protected override void UpdateValue(float percent)
	{
		// Mathf.Lerp clamps percent, so the radius stays between the two end values.
		this.tweenCollider.radius = Mathf.Lerp(this.startRadius, this.endRadius, percent);
		// Deactivating and reactivating the GameObject on every update runs the OnDisable and
		// OnEnable callbacks of its components and children each time.
		this.gameObject.SetActive(false);
		this.gameObject.SetActive(true);
	}
	
	
	[ContextMenu("Cache Current Value as FINISH Value")]
	public override void CacheCurrentAsFinishValue()
	{
		Init();
		this.endRadius = this.tweenCollider.radius;
	}
	
	
	[ContextMenu("Cache Current Value as START Value")]
	public override void CacheCurrentAsStartValue()
	{
		Init();
		this.startRadius = this.tweenCollider.radius;
	}
	
	[ContextMenu("Cache Value for preview")]
	public override void CacheForPreview()
	{
		Init();
		this.cached = this.tweenCollider.radius;
	}
	
	[ContextMenu("Restore value after preview")]
	public override void RestoreAfterPreview()
	{
		Init();
		this.tweenCollider.radius = this.cached;
	}
}
