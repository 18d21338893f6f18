/*
 * A store tab button. A pointer click passes the button itself to onClicked when a handler is set,
 * and SetSelected shows either the selected visual or the unselected one, never both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Stories.Store
{
    public class UIStorePromoButton : MonoBehaviour, IPointerClickHandler
    {
        public Action<UIStorePromoButton> onClicked;
        public GameObject   selected;
        public GameObject   unselected;

        public void OnPointerClick(PointerEventData eventData)
        {
            if(onClicked != null)
            {
                onClicked(this);
            }
        }

        public void SetSelected(bool value)
        {
            selected.SetActive(value);
            unselected.SetActive(!value);
        }
    }   
}
