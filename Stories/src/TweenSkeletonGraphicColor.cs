/*
 * Tweens a Spine skeleton's tint from startColor to endColor, using the SkeletonGraphic when
 * present and otherwise every canvas renderer of a SkeletonGraphicMultiObject.
 */
using UnityEngine;
using UnityEngine.UI;

using Spine.Unity;
using Spine.Unity.Modules;



public class TweenSkeletonGraphicColor : TweenBase 
{

	public Color startColor;

	public Color endColor;
	
	protected SkeletonGraphic image;

	protected SkeletonGraphicMultiObject image2;
	
	protected Color cached;
	
	protected override void Init()
	{
		base.Init();
		this.image = this.GetComponent<SkeletonGraphic>();
		this.image2 = this.GetComponent<SkeletonGraphicMultiObject>();
	}
	
	protected override void UpdateValue(float percent)
	{
		// SkeletonGraphic wins when both components exist; the multi-object path only runs without
		// it.
		if(this.image != null)
		{
			// Color.Lerp clamps percent, so values past 1 stay at endColor.
			this.image.color = Color.Lerp(this.startColor, this.endColor, percent);	
		}
		else if(this.image2 != null)
		{
			foreach (var item in image2.canvasRenderers)
			{
				item.SetColor( Color.Lerp(this.startColor, this.endColor, percent));
			}
		}
	}
	
	/// <summary>
	/// The cache and preview actions read and write only the SkeletonGraphic color, never the
	/// multi-object renderers.
	/// </summary>
	[ContextMenu("Cache Current Value as FINISH Value")]
	public override void CacheCurrentAsFinishValue()
	{
		Init();
		this.endColor = this.image.color;
	}
	
	
	[ContextMenu("Cache Current Value as START Value")]
	public override void CacheCurrentAsStartValue()
	{
		Init();
		this.startColor = this.image.color;
	}
	
	[ContextMenu("Cache Value for preview")]
	public override void CacheForPreview()
	{
		Init();
		this.cached = this.image.color;
	}
	
	[ContextMenu("Restore value after preview")]
	public override void RestoreAfterPreview()
	{
		Init();
		this.image.color = this.cached;
	}
}
