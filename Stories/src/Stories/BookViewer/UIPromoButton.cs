using System;
using GarraVel;
using GarraVel.SFX;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Stories.BookViewer
{
    /// <summary>
    /// Small button indicating which promo is displayed currently. This button is displayed on the bottom left of the UIPromoContainer.
    /// </summary>
    public class UIPromoButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Set by UIPromoContainer to switch to this button's promo.
        /// </summary>
        public Action<UIPromoButton> onClicked;
        public GameObject selected;
        public GameObject unselected;

        /// <summary>
        /// The sound plays even with no handler assigned.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            MonoSingleton<SoundManager>.instance.PlaySound<StoriesSounds>(StoriesSounds.BUTTON_GENERAL);

            if (onClicked != null)
                onClicked(this);
        }

        public void SetSelected(bool value)
        {
            selected.SetActive(value);
            unselected.SetActive(!value);
        }
    }
}
