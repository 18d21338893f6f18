/*
 * Tweens a UI Text color from startColor to endColor; the context menu actions copy the Text's
 * current color into the start, end or preview value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenTextColor : TweenBase 
{
	public Color startColor;
	
	public Color endColor;
	
	protected Text _text;
	
	protected Color cached;
	
	protected override void Init()
	{
		base.Init();
		this._text = this.GetComponent<Text>();		
	}
	
	protected override void UpdateValue(float percent)
	{
		// Color.Lerp clamps percent, so values past 1 stay at endColor.
		this._text.color = Color.Lerp(this.startColor, this.endColor, percent);
	}
	
	
	[ContextMenu("Cache Current Value as FINISH Value")]
	public override void CacheCurrentAsFinishValue()
	{
		Init();
		this.endColor = this._text.color;
	}
	
	
	[ContextMenu("Cache Current Value as START Value")]
	public override void CacheCurrentAsStartValue()
	{
		Init();
		this.startColor = this._text.color;
	}
	
	[ContextMenu("Cache Value for preview")]
	public override void CacheForPreview()
	{
		Init();
		this.cached = this._text.color;
	}
	
	[ContextMenu("Restore value after preview")]
	public override void RestoreAfterPreview()
	{
		Init();
		this._text.color = this.cached;
	}
}
