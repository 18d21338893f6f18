/*
 * Fills one store category: it sets the title and instantiates a UIIAPSlot under the container for
 * each package, handing each slot the sprite looked up by its package ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Stories;

namespace Stories.Store
{
    public class UIStoreCategorySlot : MonoBehaviour
    {
        public UIIAPSlot    iapSlotPrefab;
        public Transform    iapContainer;
        public Text         categoryName;

        public void Init(string categoryName, List<IAPPackage> packages, Dictionary<string, Sprite> packageSprites)
        {
            this.categoryName.text = categoryName;
            foreach(IAPPackage package in packages)
            {
                UIIAPSlot iapSlot = Instantiate<UIIAPSlot>(iapSlotPrefab, iapContainer);
                // The dictionary must hold every package ID in the list, or the indexer throws
                // KeyNotFoundException; an empty list shows only the title.
                iapSlot.Init(package, packageSprites[package.slotPackage.PackageId]);
            }
        }
    }
}
