/*
 * Marks one page in a pager as selected or unselected by showing one of two images. It reports
 * pointer clicks, passing itself, to whatever subscribed to onClicked.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Stories
{
    public class UICustomizationPaginationDot : MonoBehaviour, IPointerClickHandler
    {
        public Action<UICustomizationPaginationDot> onClicked;
        public Image selected;
        public Image unselected;

        public void OnPointerClick(PointerEventData eventData)
        {
            onClicked?.Invoke(this);
        }

        public void SetSelected(bool value)
        {
            selected.gameObject.SetActive(value);
            unselected.gameObject.SetActive(!value);
        }
    }
}
