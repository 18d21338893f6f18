/*
 * Base for screen-specific layout changes. Awake caches this object's RectTransform as
 * mainContainer, then calls ApplyNotch on an iPhone player with an exact 1125 by 2436 screen in
 * either orientation, and calls ProcessScreen when width divided by height is below 0.55. Both can
 * run, notch first. By default ApplyNotch pulls the top edge down by TOP_BAR_OFFSET, and
 * ProcessScreen does nothing.
 */
using System;
using UnityEngine;

public class iPhoneXUIScreen : MonoBehaviour 
{
    public const float TOP_BAR_OFFSET = 42f;

    public const float WIDE_DEVICE_TRESHOLD = 0.55f;

    private Canvas canvas;

    //Used by all screens
    protected RectTransform mainContainer;

    private const int iPhoneXWidth = 1125;
    private const int iPhoneXHeight = 2436;

    /// <summary>
    /// Checks if the running device is the iPhoneX.
    /// </summary>
    public bool ItIsThisOne(Canvas canvas)
    {
        int width = Screen.width;
        int height = Screen.height;

        return Application.platform == RuntimePlatform.IPhonePlayer && ((width == iPhoneXWidth && height == iPhoneXHeight) || (height == iPhoneXWidth && width == iPhoneXHeight));
    }

    public bool IsItWideDevice(Canvas canvas)
    {
        int width = Screen.width;
        int height = Screen.height;

        // For example, 1125 by 2436 gives about 0.46 and qualifies, while 1080 by 1920 gives
        // 0.5625 and does not; landscape screens never qualify.
        float division = Convert.ToSingle(width) / Convert.ToSingle(height);

        return division < WIDE_DEVICE_TRESHOLD;
    }

	private void Awake()
    {
        canvas = GetComponentInParent<Canvas>();
        mainContainer = GetComponent<RectTransform>();

        if(ItIsThisOne(canvas))
        {
            ApplyNotch();
        }

        if(IsItWideDevice(canvas))
        {
            ProcessScreen();
        }
    }

    public virtual void ApplyNotch()
    {
        mainContainer.offsetMax = new Vector2(mainContainer.offsetMax.x, -TOP_BAR_OFFSET); 
    }

    public virtual void ProcessScreen()
    { }
}
