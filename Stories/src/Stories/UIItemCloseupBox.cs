/*
 * Shows a close-up of a single item with its name. Show restarts the item, button and overlay
 * in-tweens, and the idle tweens start once the item has scaled in. Hide is guarded by the hiding
 * flag, so repeated calls do nothing. It stops the idle tweens and plays every out tween. It then
 * deactivates the overlay when its fade ends and raises onHideComplete when the item's out tween
 * finishes. Show resets the flag and replaces both completion handlers, which drops the ones Hide
 * attached.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Stories
{
    public class UIItemCloseupBox : UIDialogBoxBase
    {
        public System.Action onHideComplete;

    	public Text itemNameText;
        public RectTransform itemContainer;
        public TweenScale itemShowTween;
        public TweenScale buttonShowTween;
        public TweenBase[] itemIdleTweens;
        public TweenImageColor overlayTween;

        protected GameObject currentImage;
        protected bool hiding;

        /// <summary>
        /// Replaces the current picture; with a null image the old one is still destroyed and the
        /// container is left empty.
        /// </summary>
        public void SetPicture(GameObject image)
        {
            if (currentImage != null)
            {
                Destroy(currentImage);
            }

            if (image != null)
            {
                currentImage = Instantiate(image, itemContainer);
            }
        }

        public override void Show(bool useLongAnimation)
        {
            hiding = false;

            itemShowTween.Reset();
            itemShowTween.StartIn();

            buttonShowTween.Reset();
            buttonShowTween.StartIn();

            // Reactivated here because Hide deactivates the overlay at the end of its fade-out.
            overlayTween.gameObject.SetActive(true);
            overlayTween.Reset();
            overlayTween.StartIn();
            itemShowTween.onComplete = () =>
            {
                foreach(var tween in itemIdleTweens)
                {
                    tween.StartIn();
                }
            };

            // Removes Hide's deactivate handler from the overlay for this showing.
            overlayTween.onComplete = null;
        }

        public override void Hide()
        {
            if (hiding)
            {
                return;
            }

            base.Hide();
            hiding = true;

            // The idle tweens are stopped before the out tweens start.
            foreach (var tween in itemIdleTweens)
            {
                tween.Stop(false, false);
            }

            itemShowTween.StartOut();
            buttonShowTween.StartOut();
            overlayTween.StartOut();

            overlayTween.onComplete = () =>
            {
                overlayTween.gameObject.SetActive(false);
            };

            // onHideComplete follows the item's out tween rather than the overlay's, so the
            // overlay may still be fading when it fires.
            itemShowTween.onComplete = () =>
            {
                if (onHideComplete != null)
                {
                    onHideComplete();
                }
            };
        }

        public override bool IsAnimating()
        {
            // The idle tweens are not counted, so the box reports not animating while they run.
            return itemShowTween.isPlaying || buttonShowTween.isPlaying || overlayTween.isPlaying;
        }

        public override void SetSpeakerName(string locKey)
        {
        }

        /// <summary>
        /// Only the item name label takes text; the speaker name and header calls are ignored.
        /// </summary>
        public override void SetText(string text)
        {
            itemNameText.text = text;
        }

        public override void SkipAnimations()
        {
            if (buttonShowTween.isPlaying)
            {
                buttonShowTween.Stop(true, true);
            }

            if (itemShowTween.isPlaying)
            {
                itemShowTween.Stop(true, true);
            }

            if (overlayTween.isPlaying)
            {
                overlayTween.Stop(true, true);
            }
        }

        public override void ShowHeader(bool value)
        {
        }
    }
}
