/*
 * In ProcessScreen, puts the promo's top edge PROMO_TOP and its bottom edge PROMO_HEIGHT below
 * their anchors, and the scroll view's top edge SCROLL_VIEW_TOP below its anchor. With defaults
 * this is 10, 245 and 250. The empty ApplyNotch applies no top inset; the context menu entry
 * reruns the layout in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class iPhoneXGameplayStoreViewerUI : iPhoneXUIScreen 
{
    public RectTransform promoContainer;
    public RectTransform scrollContainer;

    public float PROMO_TOP = 10f;
    public float PROMO_HEIGHT = 245f;

    public float SCROLL_VIEW_TOP = 250f;

    public override void ApplyNotch()
    {
    }

    [ContextMenu("Process Layout")]
    public override void ProcessScreen()
    {
        promoContainer.offsetMax = new Vector2(promoContainer.offsetMax.x, -PROMO_TOP);
        promoContainer.offsetMin = new Vector2(promoContainer.offsetMin.x, -PROMO_HEIGHT);

        scrollContainer.offsetMax = new Vector2(scrollContainer.offsetMax.x, -SCROLL_VIEW_TOP);
    }
}
