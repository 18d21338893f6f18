/*
 * Runs a promo banner that rotates on a timer and can be swiped or tapped. Init subscribes to the
 * shared image loader and rebuilds one indicator button per promo, preloading each image. It then
 * shows promo 0 and wires the swipe and click callbacks. ShowPromo cancels the pending timer,
 * highlights a button, requests the image, and schedules the next promo after promoChangeTime, so
 * every manual change restarts the countdown. OnImageLoaded applies only the image whose path
 * equals loadedUrl. Clean, also run from OnDestroy, aborts the timer and unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using AppTemplateMaxi;
using GarraVel;
using GarraVel.AssetBundles;

namespace Stories.BookViewer
{
    /// <summary>
    /// UI representation of the swipeable promo banner.
    /// Handles changing out promos automatically. You can swipe left or right to manually navigate through promos.
    /// </summary>
    public class UIPromoContainer : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;

        public Image promoImage;
        public Image loadingImage;
        public UIPromoButton promoButtonPrefab;
        public Transform promoButtonContainer;
        public UISwipeImage uiPromoImage;

        protected ImageLoader imageLoader;
        protected IAssetBundleManager assetBundleManager;
        protected IEventDispatcher eventDispatcher;

        protected List<GameConfigPromo> promoConfigs;
        protected List<UIPromoButton> promoButtons = new List<UIPromoButton>();

        protected UIPromoButton currentButton;

        protected string PROMO_URL = "https://storage.googleapis.com/assets.stories.quaritro.com/promos/";
        /// <summary>
        /// The path the banner is waiting for. It is overwritten by each PreloadImage and ShowPromo
        /// call, so only the latest request is displayed.
        /// </summary>
        protected string loadedUrl;

        protected float promoChangeTime;

        protected Sequence nextPromoTimer;
        /// <summary>
        /// Token of the scheduled call, passed to Abort so that this specific timer is cancelled.
        /// </summary>
        protected ulong nextPromoTimerToken;

        protected int currentPromo;

        public void Init(List<GameConfigPromo> promos, float promoChangeTime)
        {
            imageLoader = componentsProvider.components.Get<ImageLoader>();
            assetBundleManager = componentsProvider.components.TryGet<IAssetBundleManager>();
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();

            // Uses Unity's object truth test, which is false for both a null and a destroyed
            // loader.
            if (imageLoader)
            {
                imageLoader.onImageLoaded += OnImageLoaded;
            }

            promoConfigs = promos;
            this.promoChangeTime = promoChangeTime;

            // Destroys buttons from an earlier Init so that calling it again does not duplicate
            // the indicators.
            foreach (UIPromoButton promoButton in promoButtons)
            {
                Destroy(promoButton.gameObject);
            }
            promoButtons.Clear();

            foreach (GameConfigPromo promo in promos)
            {
                UIPromoButton promoButton = Instantiate(promoButtonPrefab, promoButtonContainer);
                promoButton.SetSelected(false);
                // The index is looked up when the button is clicked, so it reflects the list order
                // after the Reverse below.
                promoButton.onClicked += button => ShowPromo(promoButtons.IndexOf(button));
                promoButtons.Add(promoButton);
                PreloadImage(promo);
            }
            promoButtons.Reverse();

            loadingImage.gameObject.SetActive(false);
            ShowPromo(0);

            uiPromoImage.swipeLeft = ShowNextPromo;
            uiPromoImage.swipeRight = ShowPrevPromo;
            uiPromoImage.onClick = PromoClicked;
        }

        protected void PreloadImage(GameConfigPromo promo)
        {
            var variants = assetBundleManager.config.variants;
            string variant = variants[0];
            // Also assigns loadedUrl, but the ShowPromo(0) call after the loop replaces it before
            // a preload can be shown.
            loadedUrl = PROMO_URL + variant + "/" + promo.url;
            // The URL is adjusted to the canvas aspect ratio before loading.
            string adjustedBannerURL = ScreenAspectBannerHelper.ProcessURLForAspect(GetComponentInParent<Canvas>(), loadedUrl);

            imageLoader.LoadImage(adjustedBannerURL, new Vector2(0.5f, 0.5f), 100, ImageGroups.MAIN_MENU.ToString());
        }

        protected void ShowPromo(int index)
        {
            // An out-of-range index changes nothing, and with no promos the initial ShowPromo(0)
            // leaves no timer running.
            if (index < 0 || index >= promoConfigs.Count)
            {
                return;
            }

            if (nextPromoTimer != null)
            {
                nextPromoTimer.Abort(nextPromoTimerToken);
            }

            if (currentButton != null)
            {
                currentButton.SetSelected(false);
            }

            currentButton = promoButtons[index];
            currentButton.SetSelected(true);

            loadingImage.gameObject.SetActive(true);

            var variants = assetBundleManager.config.variants;
            string variant = variants[0];
            loadedUrl = PROMO_URL + variant + "/" + promoConfigs[index].url;
            loadedUrl = ScreenAspectBannerHelper.ProcessURLForAspect(GetComponentInParent<Canvas>(), loadedUrl);

            imageLoader.LoadImage(loadedUrl, new Vector2(0.5f, 0.5f), 100, ImageGroups.MAIN_MENU.ToString());
            currentPromo = index;

            nextPromoTimer = Delayed.Call(promoChangeTime, () =>
            {
                // The truth test skips the rotation if the banner was destroyed before the timer
                // fired.
                if (this)
                {
                    ShowNextPromo();
                }
            });

            nextPromoTimerToken = nextPromoTimer.token;
        }

        private void ShowNextPromo()
        {
            // Wraps forward: with 3 promos, index 2 goes to 0.
            ShowPromo((currentPromo + 1) % promoConfigs.Count);
        }

        private void ShowPrevPromo()
        {
            // Wraps backward: with 3 promos, index 0 goes to 2.
            ShowPromo(currentPromo == 0 ? promoConfigs.Count - 1 : currentPromo - 1);
        }

        private void PromoClicked()
        {
            switch (promoConfigs[currentPromo].action)
            {
                case "SEND_STORY":
                    eventDispatcher.Dispatch<NavigationEvents>(new NavigationEvents("SHOW_SEND_STORY_POPUP", string.Empty));
                    break;
                // GO_TO_BOOK and any unrecognized action both select the promo's bookId.
                case "GO_TO_BOOK":
                default:
                    eventDispatcher.Dispatch<NavigationEvents>(new NavigationEvents("BOOK_SELECTED", promoConfigs[currentPromo].bookId));
                    break;
            }
        }

        void OnDestroy()
        {
            Clean();
        }

        public void Clean()
        {
            if (nextPromoTimer != null)
            {
                nextPromoTimer.Abort(nextPromoTimerToken);
            }

            if (imageLoader != null)
            {
                imageLoader.onImageLoaded -= OnImageLoaded;
            }
        }

        void OnImageLoaded(Sprite image, string localPath)
        {
            // The loader may still report after this object is destroyed, so the handler returns
            // early.
            if (this == null)
            {
                return;
            }

            if (loadedUrl == localPath)
            {
                // The loading image is hidden on both success and failure once the expected path
                // arrives.
                if (loadingImage)
                {
                    loadingImage.gameObject.SetActive(false);
                }
                if (image != null)
                {
                    promoImage.sprite = image;
                }
                else
                {
                    Debug.Log("Book cover loading Failed");
                }
            }
        }
    }
}
