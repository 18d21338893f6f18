/*
 * In ApplyNotch, resizes the top HUD to topHudPositionHeight (175 by default) while keeping its
 * anchors, replacing the base top inset.
 */
using UnityEngine;

public class iPhoneXGameplayTopBarUI : iPhoneXUIScreen
{
    public RectTransform topHud;

    public float topHudPositionHeight = 175f;

    [ContextMenu("Process Layout")]
    public override void ApplyNotch()
    {
        topHud.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, topHudPositionHeight);
    }
}
