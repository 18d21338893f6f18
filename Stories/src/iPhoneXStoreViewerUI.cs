/*
 * Keeps the base top inset in ApplyNotch. In ProcessScreen, puts the promo's bottom edge
 * PROMO_HEIGHT below its anchor and the scroll view's top edge SCROLL_VIEW_TOP below its anchor.
 */
using UnityEngine;

public class iPhoneXStoreViewerUI : iPhoneXUIScreen
{
    public RectTransform promoContainer;
    public RectTransform scrollContainer;

    public float PROMO_HEIGHT = 245f;

    public float SCROLL_VIEW_TOP = 250f;

    [ContextMenu("Process Layout")]
    public override void ProcessScreen()
    {
        base.ProcessScreen();

        promoContainer.offsetMin = new Vector2(promoContainer.offsetMin.x, -PROMO_HEIGHT);

        scrollContainer.offsetMax = new Vector2(scrollContainer.offsetMax.x, -SCROLL_VIEW_TOP);
    }
}
