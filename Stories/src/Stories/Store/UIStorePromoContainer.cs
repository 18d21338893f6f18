/*
 * Shows a rotating banner of store promotions, each with a selector button, and advances to the
 * next promo on a timer or on a swipe. Init rebuilds the buttons from the promo list and shows
 * promo 0. Every path then goes through ShowPromo. ShowPromo highlights a button, starts an image
 * load for the promo's URL and schedules the next automatic change. OnImageLoaded shows the loaded
 * sprite only when it belongs to the URL that is currently wanted. OnDestroy cancels the pending
 * timer and the load subscription.
 */
using System;
using System.Collections.Generic;
using GarraVel.AssetBundles;
using UnityEngine;
using UnityEngine.UI;


namespace Stories.Store
{
    public class UIStorePromoContainer : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider components;
        public Image promoImage;
        public Image loadingImage;
        public UIStorePromoButton promoButtonPrefab;
        public Transform promoButtonContainer;
        public UISwipeImage uiPromoImage;

        /// <summary>
        /// Taken from the shared components in Init and used for every promo image request.
        /// </summary>
        protected ImageLoader imageLoader;
        protected IAssetBundleManager assetBundleManager;
        protected List<UIStorePromoButton> promoButtons = new List<UIStorePromoButton>();
        protected List<GameConfigPromo> promoConfigs;
        protected UIStorePromoButton currentButton;

        /// <summary>
        /// Base address; ShowPromo appends the bundle variant and the promo's relative url to it.
        /// </summary>
        protected string PROMO_URL = "https://storage.googleapis.com/assets.stories.example/shopPromos/";
        /// <summary>
        /// URL of the most recent request; late results for earlier promos are told apart by
        /// comparing against it.
        /// </summary>
        protected string loadedUrl;

        protected float promoChangeTime;
        /// <summary>
        /// Pending auto-advance call; aborted with its token whenever a new promo is shown, so only
        /// one advance is ever queued.
        /// </summary>
        protected GarraVel.Sequence nextPromoTimer;
        protected ulong nextPromoTimerToken;
        /// <summary>
        /// Index into both promoConfigs and promoButtons of the promo on screen.
        /// </summary>
        protected int currentPromo;

        public void Init(List<GameConfigPromo> promos, float promoChangeTime)
        {
            imageLoader = components.components.Get<ImageLoader>();
            assetBundleManager = components.components.TryGet<IAssetBundleManager>();
            // Removing before adding keeps a single subscription when Init runs more than once.
            imageLoader.onImageLoaded -= OnImageLoaded;
            imageLoader.onImageLoaded += OnImageLoaded;

            promoConfigs = promos;
            this.promoChangeTime = promoChangeTime;

            // Buttons from an earlier Init are destroyed so repeated calls don't stack duplicates.
            foreach (var uiPromoButton in promoButtons)
            {
                Destroy(uiPromoButton.gameObject);
            }
            promoButtons.Clear();

            foreach (var promoConfig in promos)
            {
                var button = Instantiate(promoButtonPrefab, promoButtonContainer);
                button.SetSelected(false);
                // The index is looked up at click time, so it reflects the list after the Reverse
                // below.
                button.onClicked += (clickedButton) => { ShowPromo(promoButtons.IndexOf(clickedButton)); };

                promoButtons.Add(button);
            }

            // After reversing, promoButtons[0] is the last button instantiated, so index i maps to
            // the (n-1-i)th created button.
            promoButtons.Reverse();
            
            loadingImage.gameObject.SetActive(false);
            // With an empty promo list this returns at the range check and nothing is shown.
            ShowPromo(0);
            uiPromoImage.swipeLeft = ShowNextPromo;
            uiPromoImage.swipeRight = ShowPrevPromo;
        }

        void ShowNextPromo()
        {
            // Wraps to the first promo: with 3 promos, index 2 becomes (2+1)%3 = 0.
            ShowPromo((currentPromo + 1) % promoConfigs.Count);
        }

        void ShowPrevPromo()
        {
            // Wraps to the last promo: from index 0 with 3 promos it goes to 2.
            ShowPromo(currentPromo != 0 ? currentPromo - 1 : promoConfigs.Count - 1);
        }

        protected void ShowPromo(int index)
        {
            // Out-of-range indexes are ignored, leaving the current promo and timer as they are.
            if (index < 0 || index >= promoConfigs.Count)
            {
                return;
            }

            // Cancels the previous auto-advance so a manual change restarts the full
            // promoChangeTime wait.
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

            // Only the first configured bundle variant is used to pick the image folder.
            var variant = assetBundleManager.config.variants[0];
            loadedUrl = PROMO_URL + variant + "/" + promoConfigs[index].url;
            // The URL may be rewritten for the canvas aspect before loading, so loadedUrl holds
            // the final form that OnImageLoaded compares.
            loadedUrl = ScreenAspectBannerHelper.ProcessURLForAspect(GetComponentInParent<Canvas>(), loadedUrl);

            imageLoader.LoadImage(loadedUrl, promoImage.sprite.pivot, promoImage.pixelsPerUnit, ImageGroups.MAIN_MENU.ToString());

            currentPromo = index;
            nextPromoTimer = GarraVel.Delayed.Call(promoChangeTime, delegate
            {
                // Unity's object check stops the delayed call from acting after this component is
                // destroyed.
                if (this)
                {
                    ShowNextPromo();
                }
            });
            nextPromoTimerToken = nextPromoTimer.token;
        }

        void OnDestroy ()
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

        void OnImageLoaded (Sprite image, string localPath)
        {
            // Results for any other path are ignored, so a slow load for an earlier promo can't
            // overwrite the current image.
            if (loadedUrl == localPath)
            {
                loadingImage.gameObject.SetActive(false);
                // On a failed load the spinner still hides and the previous sprite stays in place.
                if (image != null)
                {
                    promoImage.sprite = image;
                    Debug.Log("Book cover loading Success");
                }
                else
                {
                    Debug.Log("Book cover loading Failed");
                }
            }

        }
    }
}
