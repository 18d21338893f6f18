/*
 * Tweens a float material property on this object's Renderer between startValue and endValue.
 * Playback writes the renderer's own material instance, while the context menu actions read or
 * write the shared material.
 */
using UnityEngine;

public class TweenShaderValue : TweenBase
{
	public string proprtyName;

	public float startValue;

	public float endValue;

	protected Material mat;

	protected float cached;

	protected override void Init()
	{
		base.Init();
		Renderer ren = GetComponent<Renderer>();
		// Renderer.material gives the instance used by this renderer, so playback does not change
		// the shared material.
		this.mat = ren.material;
	}

	protected override void UpdateValue(float percent)
	{
		if(this.mat != null)
		{
			// Mathf.Lerp clamps percent to 0..1; halfway between 0 and 4 gives 2.
			this.mat.SetFloat(this.proprtyName, Mathf.Lerp(this.startValue, this.endValue, percent));
		}
	}


	[ContextMenu("Cache Current Value as FINISH Value")]
	public override void CacheCurrentAsFinishValue()
	{
		Init();
		Renderer ren = GetComponent<Renderer>();
		this.endValue = ren.sharedMaterial.GetFloat(this.proprtyName);
	}


	[ContextMenu("Cache Current Value as START Value")]
	public override void CacheCurrentAsStartValue()
	{
		Init();
		Renderer ren = GetComponent<Renderer>();
		this.startValue = ren.sharedMaterial.GetFloat(this.proprtyName);
	}

	[ContextMenu("Cache Value for preview")]
	public override void CacheForPreview()
	{
		Init();
		Renderer ren = GetComponent<Renderer>();
		this.cached = ren.sharedMaterial.GetFloat(this.proprtyName);
	}

	[ContextMenu("Restore value after preview")]
	public override void RestoreAfterPreview()
	{
		Init();
		Renderer ren = GetComponent<Renderer>();
		// Restoring writes the shared material, the same one CacheForPreview read from.
		ren.sharedMaterial.SetFloat(this.proprtyName, this.cached);
	}

}
