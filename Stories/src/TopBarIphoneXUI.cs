/*
 * In ApplyNotch, sets the top HUD to 95 units tall instead of applying the base top inset. In
 * ProcessScreen, shrinks the button container to 80% and moves it to (-170, 25).
 */
using UnityEngine;

public class TopBarIphoneXUI : iPhoneXUIScreen
{
    public RectTransform topHud;

    public RectTransform buttonsContainer;

    public override void ApplyNotch()
    {
        topHud.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 95);
    }

    public override void ProcessScreen()
    {
        base.ProcessScreen();

        buttonsContainer.localScale = new Vector3(0.8f, 0.8f, 1f);
        buttonsContainer.anchoredPosition = new Vector2(-170f, 25f);
    }
}
