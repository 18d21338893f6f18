/*
 * Renders one purchasable store package and reports clicks on it. Init pulls services from the
 * attached provider, writes the item amount and localized price, applies a hard-coded bonus label
 * and ribbon by package ID, and shows the sprite it is given. A click plays a sound and dispatches
 * IAP_PACKAGE_CLICKED with the package's native product for a listener elsewhere to act on.
 */
using AppTemplateMaxi;
using GarraVel;
using GarraVel.SFX;
using UnityEngine;
using UnityEngine.UI;

namespace Stories.Store
{
    public class UIIAPSlot : MonoBehaviour
    {
        public ComponentsProvider   componentProvider;
        public Image                packageImage;
        public Text                 packageName;
        public Text                 packageBonus;
        public Text                 packagePrice;
        public Text                 ribbonText;
        public GameObject           popularRibbon;

        protected string            bookId;

        //Services
        protected IEventDispatcher  eventDispatcher;
        protected ImageLoader       imageLoader;

        //Data
        protected IAPPackage        package;

        protected readonly int      DIAMONDS_ID  = 100015;
        protected readonly int      KEYS_ID      = 100284;
        protected string            BOOK_URL     = "https://assets.stories.example/books/covers/";

        protected string            loadedUrl = string.Empty;

        public void Init(IAPPackage packageData, Sprite packageSprite)
        {
            eventDispatcher = componentProvider.components.Get<IEventDispatcher>();
            imageLoader     = componentProvider.components.Get<ImageLoader>();

            package = packageData;
            // Only the first item's value is read, so the package needs at least one item; for
            // example, a value of 500 shows "x500".
            packageName.text = "x" + package.slotPackage.Items[0].Value;
            packagePrice.text = package.nativeShopProduct.metadata.localizedPriceString;
            SetPromotionBanners(packageData.slotPackage.PackageId);

            packageImage.gameObject.SetActive(true);
            packageImage.sprite = packageSprite;
            // SetNativeSize resizes the image to the sprite's pixel size, so the layout follows
            // the supplied art.
            packageImage.SetNativeSize();
        }

        /// <summary>
        /// Known package IDs map to a bonus label and an optional ribbon. Any other ID, including
        /// null, matches no case and leaves both strings empty.
        /// </summary>
        private void SetPromotionBanners(string packageID)
        {
            string promotionString = string.Empty;
            string ribbonString = string.Empty;
            switch(packageID)
            {
                case "com.spilgames.story.beats.pile.of.diamonds":
                {
                    promotionString = "20% Bonus";
                    break;
                }

                case "com.spilgames.story.beats.bag.of.diamonds":
                {
                    promotionString = "25% Bonus";
                    ribbonString = "MOST POPULAR";
                    break;
                }

                case "com.spilgames.story.beats.case.of.diamonds":
                {
                    promotionString = "37% Bonus";
                    break;
                }

                case "com.spilgames.story.beats.chest.of.diamonds":
                {
                    promotionString = "50% Bonus";
                    ribbonString = "BEST DEAL";
                    break;
                }

                case "com.spilgames.story.beats.strip.of.tickets":
                {
                    promotionString = "20% Bonus";
                    break;
                }

                case "com.spilgames.story.beats.roll.of.tickets":
                {
                    promotionString = "50% Bonus";
                    ribbonString = "BEST DEAL";
                    break;
                }
            }

            if(!string.IsNullOrEmpty(promotionString))
            {
                packageBonus.gameObject.SetActive(true);
                packageBonus.text = promotionString;
            }
            else
            {
                packageBonus.gameObject.SetActive(false);
                // With no bonus shown, the name moves down by 10. The offset is relative, so each
                // further call for such a package moves it again.
                packageName.rectTransform.anchoredPosition -= new Vector2(0, 10);
            }

            // The ribbon text is written in both branches, so an empty ribbon clears any text left
            // over from the prefab.
            if(!string.IsNullOrEmpty(ribbonString))
            {
                popularRibbon.gameObject.SetActive(true);
                ribbonText.text = ribbonString;
            }
            else
            {
                popularRibbon.gameObject.SetActive(false);
                ribbonText.text = ribbonString;
            }
        }

        void OnDestroy()
        {
        }

        #region UIEvents

        public void OnPointerClick()
        {
            SoundManager.instance.PlaySound(StoriesSounds.BUTTON_ADD_CURRENCY);
            // Only reports the product; the purchase is left to whoever handles
            // IAP_PACKAGE_CLICKED.
            eventDispatcher.Dispatch(new IAPEvent(StoriesEvents.IAP_PACKAGE_CLICKED, package.nativeShopProduct));
        }
        #endregion
    }
}
