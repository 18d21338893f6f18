/*
 * In ProcessScreen, scales the snippet container, sets its horizontal offsets and top height, sets
 * the layout spacing, and scales and repositions every bottom button. In ApplyNotch, it sets the
 * main container's top offset to mainContainerOffset instead of the base inset.
 */
using UnityEngine;
using UnityEngine.UI;

public class iPhoneXTokenChapterViewerUI : iPhoneXUIScreen
{
    [Header("Snippet Portraits")]
    public RectTransform snippetContainer;

    public HorizontalLayoutGroup layoutGroup;

    [Header("Bottom Bar")]
    public RectTransform[] bottomButtons;

    public float mainContainerOffset = -75f;

    public float snippetContainerPositionHeight = 95f;

    public float snippetContainerOffsetsLeft = 55f;
    public float snippetContainerOffsetsRight = 55f;

    public float snippetScale = 0.8f;

    public float iconSpacing = 10f;

    public float buttonScale = 0.8f;

    public float buttonPosition = 90f;

    [ContextMenu("Process Layout")]
    public override void ProcessScreen()
    {
        snippetContainer.localScale = new Vector3(snippetScale, snippetScale, 1f);

        snippetContainer.offsetMax = new Vector2(snippetContainerOffsetsLeft, snippetContainerPositionHeight);
        snippetContainer.offsetMin = new Vector2(snippetContainerOffsetsRight, snippetContainer.offsetMin.y);

        layoutGroup.spacing = iconSpacing;

        foreach (RectTransform rect in bottomButtons)
        {
            rect.localScale = new Vector3(buttonScale, buttonScale, 1f);
            // Only y changes: with the defaults, a button at (120, 60) ends at (120, 90), scaled
            // to 0.8.
            rect.anchoredPosition = new Vector3(rect.anchoredPosition.x, buttonPosition);
        }
    }

    public override void ApplyNotch()
    {
        mainContainer.offsetMax = new Vector2(mainContainer.offsetMax.x, mainContainerOffset);
    }
}
