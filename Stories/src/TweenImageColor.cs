/*
 * Tweens the colour of an Image and a RawImage on the same object, writing the same interpolated
 * colour to whichever of them is present. Init looks both up again on every call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenImageColor : TweenBase
{
    public Color startColor;
    public Color endColor;
    protected Image image;    
    protected RawImage rawImage;
    protected Color cachedColor;
    
    protected override void Init()
    {
        base.Init();
        image = GetComponent<Image>();
        rawImage = this.GetComponent<RawImage>();
    }
    
    protected override void UpdateValue(float percent)
    {
        Init();
        if (image != null)
        {
            // Color.Lerp clamps percent to 0..1, so curve overshoot stops at startColor or
            // endColor.
            image.color = Color.Lerp(startColor, endColor, percent);
        }
        
        if (rawImage != null)
        {
            rawImage.color = Color.Lerp(startColor, endColor, percent);
        }
    }
    
    public override void CacheCurrentAsFinishValue ()
    {
        Init();
        if (image != null)
        {
            endColor = image.color;
        }
        
        // When both components exist, the RawImage is read last, so its colour wins here and in
        // the other capture methods.
        if (rawImage != null)
        {
            endColor = rawImage.color;
        }
    }
    
    public override void CacheCurrentAsStartValue()
    {
        Init();
        if (image != null)
        {
            startColor = image.color;
        }
        
        if (rawImage != null)
        {
            startColor = rawImage.color;
        }
    }
    
    public override void CacheForPreview()
    {
        Init();
        if (image != null)
        {
            cachedColor = image.color;
        }
        
        if (rawImage != null)
        {
            cachedColor = rawImage.color;
        }
    }
    
    public override void RestoreAfterPreview()
    {
        Init();
        if (image != null)
        {
            image.color = cachedColor;
        }
        
        if (rawImage != null)
        {
            rawImage.color = cachedColor;
        }
    }
}
