/*
 * Explains a currency. Init puts the given sprite in both icon slots and the currency name in the
 * title, then fills three paragraphs from their LocalizationKeys values. Each key name is passed
 * twice to Zallezo.GetString, with the currency name as an extra argument.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using BranoVex.Unity;

namespace Stories
{
    public class ContextualCurrencyPopup : StoriesBasePopup
    {
        private GameComponents components;
        private GameStateDataSynchronizer dataSynchronizer;

        /// <summary>
        /// These fields are serialized but not public, so their references come from the Inspector
        /// rather than from callers; only their contents are set in Init.
        /// </summary>
        [SerializeField]
        protected Image currencyIconTop;
        [SerializeField]
        protected Image currencyIconChoice;
        [SerializeField]
        protected Text messageTextTitle;
        [SerializeField]
        protected Text messageTextTop;
        [SerializeField]
        protected Text messageTextMiddle;
        [SerializeField]
        protected Text messageTextBottom;

        public void Init(GameComponents components, string currencyName, Sprite spriteIcon)
        {
            this.components = components;

            dataSynchronizer = components.TryGet<GameStateDataSynchronizer>();
            currencyIconTop.sprite = spriteIcon;
            currencyIconChoice.sprite = spriteIcon;

            messageTextTitle.text = currencyName;
            // The three paragraph lookups differ only in key, and each writes its own Text, so
            // their order has no effect.
            messageTextTop.text = Zallezo.GetString(LocalizationKeys.CONTEXTUAL_CURRENCY_POPUP_DESCRIPTION_TOP.ToString(), LocalizationKeys.CONTEXTUAL_CURRENCY_POPUP_DESCRIPTION_TOP.ToString(), currencyName);
            messageTextMiddle.text = Zallezo.GetString(LocalizationKeys.CONTEXTUAL_CURRENCY_POPUP_DESCRIPTION_MIDDLE.ToString(), LocalizationKeys.CONTEXTUAL_CURRENCY_POPUP_DESCRIPTION_MIDDLE.ToString(), currencyName);
            messageTextBottom.text = Zallezo.GetString(LocalizationKeys.CONTEXTUAL_CURRENCY_POPUP_DESCRIPTION_BOTTOM.ToString(), LocalizationKeys.CONTEXTUAL_CURRENCY_POPUP_DESCRIPTION_BOTTOM.ToString(), currencyName);

        }

        /// <summary>
        /// Cancel is the only exit here and closes with the popup-close sound.
        /// </summary>
        public void OnCancel()
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
