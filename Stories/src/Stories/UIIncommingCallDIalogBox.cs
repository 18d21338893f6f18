/*
 * Shows an incoming-call panel with no animation. Show and Hide only toggle the GameObject, so
 * IsAnimating always returns false and skipping does nothing. The speaker name goes straight into
 * the caller label, while text and header calls are ignored.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Stories
{
    public class UIIncommingCallDIalogBox : UIDialogBoxBase
    {
        public GameObject iconImage;
        public Text callerName;

        protected GameObject currentIcon;

        public override void Hide()
        {
            base.Hide();
            gameObject.SetActive(false);
        }

        public override bool IsAnimating()
        {
            return false;
        }

        public override void SetSpeakerName(string locKey)
        {
            callerName.text = locKey;
        }

        public override void SetText(string text)
        {
        }

        public override void Show(bool useLongAnimation)
        {
            gameObject.SetActive(true);
        }

        public override void SkipAnimations()
        {
        }

        public void SetCaller(GameObject iconPrefab)
        {
            // Destroying the previous icon first keeps a single icon child under iconImage across
            // repeated SetCaller calls.
            if (currentIcon != null)
            {
                Destroy(currentIcon);
            }
            currentIcon = Instantiate(iconPrefab, iconImage.transform);
        }

        public override void ShowHeader(bool value)
        {
        }
    }
}
