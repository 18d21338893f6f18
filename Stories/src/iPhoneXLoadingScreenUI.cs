/*
 * In ProcessScreen, insets the background screenOffset units from both side anchors; for a
 * stretched background, 245 trims 490 from its width. The empty ApplyNotch applies no top inset.
 */
using UnityEngine;

public class iPhoneXLoadingScreenUI : iPhoneXUIScreen
{
    public RectTransform backgroundImage;
    public float screenOffset = 245f;

    public override void ApplyNotch()
    {
    }

    [ContextMenu("Process Layout")]
    public override void ProcessScreen()
    {
        backgroundImage.offsetMin = new Vector2(screenOffset, backgroundImage.offsetMin.y);
        backgroundImage.offsetMax = new Vector2(-screenOffset, backgroundImage.offsetMax.y);
    }
}
