/*
 * Fades a CanvasGroup's alpha between startAlpha and endAlpha. Every method runs Init again to
 * look up the CanvasGroup, and does nothing when the object has none.
 */
using UnityEngine;

public class TweenCanvasGroupAlpha : TweenBase
{
    public float startAlpha;
    public float endAlpha;
    protected CanvasGroup canvasGroup;
    protected float cachedAlpha;
    
    protected override void Init()
    {
        base.Init();
        canvasGroup = GetComponent<CanvasGroup>();
    }
    
    protected override void UpdateValue (float percent)
    {
        Init();
        if (canvasGroup != null)
        {
            // Mathf.Lerp clamps percent, so an overshooting curve stops at the end alpha: percent
            // 1.2 from 0 to 1 gives 1.
            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, percent); 
        }
    }
    
    public override void CacheCurrentAsFinishValue ()
    {
        Init();
        if (canvasGroup != null)
        {
            endAlpha = canvasGroup.alpha; 
        }
    }
    
    public override void CacheCurrentAsStartValue()
    {
        Init();
        if (canvasGroup != null)
        {
            startAlpha = canvasGroup.alpha;
        }
    }
    
     public override void CacheForPreview()
    {
        Init();
        if (canvasGroup != null)
        {
            cachedAlpha = canvasGroup.alpha;
        }
    }
    
    public override void RestoreAfterPreview()
    {
        Init();
        if (canvasGroup != null)
        {
            canvasGroup.alpha = cachedAlpha;
        }
    }
}
