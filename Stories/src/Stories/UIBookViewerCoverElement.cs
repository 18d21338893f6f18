/*
 * Shows a book's big cover and sets its aspect ratio, using narrowRatio on wide devices and
 * generalRatio otherwise, with both limited to the 0 to 2 range.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    /// <summary>
    /// UI representation of a book elemen in the UIBigCoverContainer.
    /// </summary>
    public class UIBookViewerCoverElement : MonoBehaviour
    {
        public Image imageRenderer;

        [Header("Aspect Ratio")]
        public AspectRatioFitter ratioFitter;
        [Range(0.0f, 2.0f)]
        public float generalRatio;
        [Range(0.0f, 2.0f)]
        public float narrowRatio;

        public void SetCover(Sprite image)
        {
            imageRenderer.sprite = image;

            // The device check uses the parent canvas, so the element must sit under a Canvas when
            // this is called.
            bool isWide = ScreenAspectCoverHelper.IsWideDevice(GetComponentInParent<Canvas>());
            ratioFitter.aspectRatio = isWide ? narrowRatio : generalRatio;
        }
    }
}
