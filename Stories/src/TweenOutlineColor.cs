/*
 * Tweens only an Outline's effect colour. Every method runs Init again and skips its work when the
 * object has no Outline.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenOutlineColor : TweenBase
{
	public Color startColor;
	public Color endColor;
	protected Outline outline;
    protected Color cachedColor;

	protected override void Init()
	{
		base.Init();
		outline = GetComponent<Outline>();				
	}

	protected override void UpdateValue(float percent)
	{
		Init();
		if (outline != null)
		{
			// Color.Lerp clamps percent, so percent 1.3 gives endColor.
			outline.effectColor = Color.Lerp(startColor, endColor, percent);
		}	
	}

	public override void CacheCurrentAsFinishValue ()
	{
		Init();
		if (outline != null)
		{
			endColor = outline.effectColor; 
		}	
	}

	public override void CacheCurrentAsStartValue()
	{
		Init();
		if (outline != null)
		{
			startColor = outline.effectColor;
		}
	}

     public override void CacheForPreview()
    {
        Init();
		if (outline != null)
		{
        	cachedColor = outline.effectColor;
		}
    }

    public override void RestoreAfterPreview()
    {
        Init();
		if (outline != null)
		{
        	outline.effectColor = cachedColor;
		}
    }
}
