/*
 * Tweens a RectTransform's anchoredPosition between two points; the capture methods read the
 * current anchored position.
 */
using UnityEngine;

public class TweenPosition : TweenBase
{
    public Vector3 startPosition;
    public Vector3 endPosition;    
    protected RectTransform _transform;
    protected Vector3 cachedValue;
    
    protected override void Init()
    {
        base.Init();
        _transform = GetComponent<RectTransform>();        
    }
    
    protected override void UpdateValue (float percent)
    {
        // Needs _transform from an earlier Init. The extrapolated Vector3 is narrowed to Vector2,
        // so a start of (0,0,5) is written as (0,0).
        _transform.anchoredPosition = Lerp(startPosition, endPosition, percent);
    }
    
    public override void CacheCurrentAsStartValue()
    {
        Init();
        startPosition = _transform.anchoredPosition;
    }
    
    public override void CacheCurrentAsFinishValue()
    {
        Init();
        endPosition = _transform.anchoredPosition;
    }
    
    public override void CacheForPreview()
    {
        Init();
        cachedValue = _transform.anchoredPosition;
    }
    
    public override void RestoreAfterPreview()
    {
        Init();
        _transform.anchoredPosition = cachedValue;
    }
}
