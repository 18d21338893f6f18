/*
 * Extends Unity's ContentSizeFitter with optional minimum width and height. Whenever an axis is
 * constrained, the layout pass sizes the RectTransform to its min or preferred size and then
 * raises that size to the configured minimum. When an axis is Unconstrained, it falls back to the
 * base behaviour, and the minimum has no effect. UpdateView lets other code request a fresh layout
 * pass.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class ExtendedContentSizeFitter : ContentSizeFitter
    {
        /// <summary>
        /// A value of 0 or less turns the minimum off for that axis.
        /// </summary>
        public float minHorizontalSize = 0.0f;
        public float minVerticalSize = 0.0f;

        public override void SetLayoutHorizontal()
        {
            // With no fit mode the base handles the axis, and minHorizontalSize is ignored.
            if (horizontalFit == FitMode.Unconstrained)
            {
                base.SetLayoutHorizontal();
                return;
            }

            RectTransform rectTransform = GetComponent<RectTransform>();
            float size = 0;

            // Axis 0 is horizontal in LayoutUtility; any mode other than MinSize (that is,
            // PreferredSize) uses the preferred size.
            if (horizontalFit == FitMode.MinSize)
            {
                size = LayoutUtility.GetMinSize(rectTransform, 0);
            }
            else
            {
                size = LayoutUtility.GetPreferredSize(rectTransform, 0);
            }

            // Only a positive minimum clamps. For example, a preferred width of 80 with
            // minHorizontalSize 120 becomes 120, while a width of 150 stays 150.
            if (minHorizontalSize > 0.0f)
            {
                if (size < minHorizontalSize)
                {
                    size = minHorizontalSize;
                }
            }

            // Resizes relative to the current anchors, so the width changes without moving the
            // anchor setup.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
        }

        public override void SetLayoutVertical()
        {
            if (verticalFit == FitMode.Unconstrained)
            {
                base.SetLayoutVertical();
                return;
            }

            RectTransform rectTransform = GetComponent<RectTransform>();
            float size = 0;

            // Axis 1 is vertical; the vertical axis follows the same min-or-preferred choice as
            // the horizontal one.
            if (verticalFit == FitMode.MinSize)
            {
                size = LayoutUtility.GetMinSize(rectTransform, 1);
            }
            else
            {
                size = LayoutUtility.GetPreferredSize(rectTransform, 1);
            }

            // A preferred height of 30 with minVerticalSize 44 becomes 44; a minimum of 0 leaves
            // 30.
            if (minVerticalSize > 0.0f)
            {
                if (size < minVerticalSize)
                {
                    size = minVerticalSize;
                }
            }


            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
        }

        /// <summary>
        /// Exposes the protected SetDirty so other components can request a layout rebuild after
        /// the content changes.
        /// </summary>
        public void UpdateView()
        {
            SetDirty();
        }
    }
}
