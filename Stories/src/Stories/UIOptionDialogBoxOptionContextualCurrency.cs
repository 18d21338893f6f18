using System;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    /// <summary>
    /// Option priced in the story's own currency. It is shown in red and refuses clicks when the
    /// reader cannot afford it.
    /// </summary>
    public class UIOptionDialogBoxOptionContextualCurrency : UIOptionDialogBoxOption
    {
        /// <summary>
        /// This field hides the base onClick, so handlers added through the dialog box's typed
        /// reference land here, not in the base event.
        /// </summary>
        public Action<UIOptionDialogBoxOptionContextualCurrency> onClick;
        public Image currencyIcon;
        public Text requiredAmountText;
        protected bool isLocked;

        public void Init(string text, int requiredAmount, Sprite contextualCurrencyIcon, bool isLocked)
        {
            this.Init(text);
            currencyIcon.sprite = contextualCurrencyIcon;
            if (requiredAmountText != null)
            {
                requiredAmountText.text = requiredAmount.ToString();
            }

            this.isLocked = isLocked;

            if (isLocked)
            {
                this.text.color = Color.red;
                // requiredAmountText is null-checked above but not here, so a locked option needs
                // it assigned.
                this.requiredAmountText.color = Color.red;
            }
        }

        /// <summary>
        /// This method overrides the base OnClick, so calls made through the base type, such as
        /// StartPressAnimation, reach the handlers added here and keep the lock check.
        /// </summary>
        public override void OnClick()
        {
            if (this.onClick != null && this.isLocked == false)
            {
                this.onClick(this);
            }
        }

        new public void Clean()
        {
            this.onClick = null;
        }
    }
}
