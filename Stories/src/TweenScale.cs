/*
 * Tweens localScale between startScale and endScale; it looks up no component, so Init only marks
 * the tween as initialised.
 */
using UnityEngine;

public class TweenScale : TweenBase
{
    public Vector3 startScale;
    public Vector3 endScale;
    protected Vector3 cachedValue;
    
    protected override void UpdateValue(float percent)
    {
        // Uses the extrapolating Lerp, so overshoot is kept: going from 1 to 2 at percent 1.1
        // gives 2.1.
        transform.localScale = Lerp(startScale, endScale, percent);
    }
    
    public override void CacheCurrentAsFinishValue()
    {
        Init();
        endScale = transform.localScale;
    }
    
    public override void CacheCurrentAsStartValue()
    {
        Init();
        startScale = transform.localScale;
    }
    
    public override void CacheForPreview()
    {
        Init();
        cachedValue = transform.localScale;
    }
    
    public override void RestoreAfterPreview()
    {
        Init();
        transform.localScale = cachedValue;
    }
}
