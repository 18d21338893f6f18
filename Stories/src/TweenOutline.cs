/*
 * Tweens an Outline effect's colour and distance together; Init finds the Outline, and the capture
 * and preview methods copy both values.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenOutline : TweenBase
{
	public Color startColor;
	public Color endColor;
	public Vector2 startDistance;
	public Vector2 endDistance;
	protected Outline outline;
    /// <summary>
    /// Holds the Vector2 effectDistance widened to a Vector3 with z 0; writing it back drops z.
    /// </summary>
    protected Vector3 cachedDistance;
    protected Color cachedColor;

	protected override void Init()
	{
		base.Init();

		outline = GetComponent<Outline>();				
	}

	protected override void UpdateValue(float percent)
	{
		// UpdateValue does not call Init, so it depends on outline having been found by an earlier
		// Init, such as the one in StartIn or StartOut.
		if (outline != null)
		{
			outline.effectColor = Color.Lerp(startColor, endColor, percent);
			outline.effectDistance = Vector2.Lerp(startDistance, endDistance, percent);
		}	
	}

	public override void CacheCurrentAsFinishValue ()
	{
		// Unlike UpdateValue, the capture and preview methods need an Outline on the object.
		Init();
		endColor = outline.effectColor;
		endDistance = outline.effectDistance;
	}

	public override void CacheCurrentAsStartValue()
	{
		Init();
		startColor = outline.effectColor;
		startDistance = outline.effectDistance;
	}

     public override void CacheForPreview()
    {
        Init();
        cachedColor = outline.effectColor;
		cachedDistance = outline.effectDistance;
    }

    public override void RestoreAfterPreview()
    {
        Init();
		outline.effectColor = cachedColor;
		outline.effectDistance = cachedDistance;
    }
}
