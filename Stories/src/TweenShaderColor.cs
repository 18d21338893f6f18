/*
 * Tweens a colour property, named by proprtyName, on the material of the object's Renderer.
 */
using UnityEngine;

public class TweenShaderColor : TweenBase
{
    public string proprtyName;
    public Color startColor;
    public Color endColor;
    protected Material mat;
    protected Color cached;
    
    protected override void Init()
    {
        base.Init();
        Renderer rend = GetComponent<Renderer>();
        // Needs a Renderer on the object. UpdateValue writes to this material, while the capture
        // and preview methods read and write sharedMaterial.
        mat = rend.material;
    }
    
    protected override void UpdateValue(float percent)
    {
        // Nothing is written until Init has run, because mat starts out null.
        if (mat != null)
        {
            mat.SetColor(proprtyName, Color.Lerp(startColor, endColor, percent));
        }
    }
    
    public override void CacheCurrentAsFinishValue()
    {
        Init();
        Renderer rend = GetComponent<Renderer>();
        endColor = rend.sharedMaterial.GetColor(proprtyName);
    }
    
    public override void CacheCurrentAsStartValue()
    {
        Init();
        Renderer rend = GetComponent<Renderer>();
        startColor = rend.sharedMaterial.GetColor(proprtyName);
    }
    
     public override void CacheForPreview()
    {
        Init();
        Renderer rend = GetComponent<Renderer>();
        cached = rend.sharedMaterial.GetColor(proprtyName);
    }
    
    public override void RestoreAfterPreview()
    {
        Init();
        Renderer rend = GetComponent<Renderer>();
        rend.sharedMaterial.SetColor(proprtyName, cached);
    }
}
