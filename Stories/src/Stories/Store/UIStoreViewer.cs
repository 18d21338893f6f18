/*
 * Builds the in-app purchase store screen: a promo banner plus one category row for diamond packs
 * and one for key packs. ShowIAPs resolves the shared services, resets the promo container and any
 * earlier rows, then sorts and filters the purchasable packages into those two categories with a
 * matching sprite for each. After a successful build it subscribes to purchase transaction events
 * that show and hide a blocking overlay. Disabling the object, for example through Close, removes
 * those subscriptions. ShowIAPs can therefore run again on each opening.
 */
using System;
using System.Collections.Generic;
using BranoVex.Unity;
using GarraVel;
using GarraVel.AssetBundles;
using SpilGames.Unity.Developer.Signals;
using SpilGames.Unity.Helpers.IAPPackages;
using SpilGames.Unity.IAP;
using Stories;
using UnityEngine;
using UnityEngine.UI;


namespace Stories.Store
{
    public class UIStoreViewer : MonoBehaviour
    {
        public AppTemplateMaxi.ComponentsProvider componentsProvider;

        [SerializeField] protected GameObject transactionOverlay;

        /// <summary>
        /// Item ids compared, as strings, with a package's single item to decide its category.
        /// </summary>
        protected readonly int DIAMONDS_ID = 100015;
        protected readonly int KEYS_ID = 100284;

        [SerializeField]protected Text packagesNotAvailable;

        /// <summary>
        /// Assigned in ascending pack value order: the lowest-value diamond pack gets
        /// diamondsSprites[0], the next one [1], and so on; the array needs at least as many
        /// entries as matching packs.
        /// </summary>
        public Sprite[] diamondsSprites;
        public Sprite[] ticketsSprites;
        /// <summary>
        /// Rebuilt on each ShowIAPs, keyed by package id, and handed to the category slot.
        /// </summary>
        Dictionary<string, Sprite> diamondsSpriteDict;
        Dictionary<string, Sprite> ticketsSpriteDict;

        public UIStoreCategorySlot categorySlotPrefab;
        public UIStorePromoContainer promoContainer;
        public Transform categoryContainer;

        protected GameConfig gameConfig;
        protected GameStateDataSynchronizer playerData;
        protected IAPManager iapManager;
        protected IEventDispatcher eventDispatcher;

        /// <summary>
        /// Rows created by the previous ShowIAPs; destroyed at the start of the next one.
        /// </summary>
        protected List<UIStoreCategorySlot> displayedCatrgories = new List<UIStoreCategorySlot>();

        protected bool inited;

        /// <summary>
        /// Fills the store first and then activates the object, so the rows already exist when it
        /// becomes visible.
        /// </summary>
        public void ShowGameplayIAPs()
        {
            ShowIAPs();
            gameObject.SetActive(true);
        }

        public void ShowIAPs()
        {
            gameConfig = componentsProvider.components.Get<GameConfig>();
            eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
            playerData = componentsProvider.components.Get<GameStateDataSynchronizer>();
            iapManager = componentsProvider.components.Get<IAPManager>();

            // The promo banner is set up before the package check, so it appears even when no
            // packages are available.
            promoContainer.Init(gameConfig.shopPromos, gameConfig.PROMO_CHANGE_TIME);

            foreach (var categorySlot in displayedCatrgories)
            {
                Destroy(categorySlot.gameObject);
            }
            displayedCatrgories.Clear();

            var packs = iapManager.GetAllIAPPackages();
            var diamondCategoryPackages = new List<IAPPackage>();
            var ticketsCategoryPackages = new List<IAPPackage>();
            diamondsSpriteDict = new Dictionary<string, Sprite>();
            ticketsSpriteDict = new Dictionary<string, Sprite>();

            // Without packages the screen shows the unavailable notice and returns before
            // subscribing to transaction events.
            if (packs == null) {
                packagesNotAvailable.gameObject.SetActive(true);
                return;
            }
            // Ascending by the first item's value read as a float. For example, packs of 500, 100
            // and 1200 end up as 100, 500, 1200, which fixes the sprite order below.
            packs.Sort(delegate(IAPPackage a, IAPPackage b)
            {
                return Convert.ToSingle(a.slotPackage.Items[0].Value).CompareTo(Convert.ToSingle(b.slotPackage.Items[0].Value));
            });

            var diamondsIndex = 0;
            var ticketsIndex = 0;
            foreach (var pack in packs)
            {
                // Only single-item packages are candidates; bundles with several items appear in
                // neither category.
                if(pack.slotPackage.Items.Count == 1)
                {
                    if (pack.slotPackage.Items[0].Id == DIAMONDS_ID.ToString())
                    {
                        diamondCategoryPackages.Add(pack);

                        // Dictionary.Add throws on a repeated package id, so each package id must
                        // be unique.
                        diamondsSpriteDict.Add(pack.slotPackage.PackageId, diamondsSprites[diamondsIndex++]);
                    }
                }
                
                if(pack.slotPackage.Items.Count == 1)
                {
                    if (pack.slotPackage.Items[0].Id == KEYS_ID.ToString())
                    {
                        ticketsCategoryPackages.Add(pack);

                        ticketsSpriteDict.Add(pack.slotPackage.PackageId, ticketsSprites[ticketsIndex++]);
                    }
                }
            }

            if (diamondCategoryPackages.Count > 0)
            {
                // Orders the category by first-item value before passing it to the slot.
                diamondCategoryPackages.Sort(delegate(IAPPackage a, IAPPackage b)
                {
                    return Convert.ToSingle(a.slotPackage.Items[0].Value).CompareTo(Convert.ToSingle(b.slotPackage.Items[0].Value));
                });
                
                // A category row is created only when at least one package matched, so an empty
                // category shows no header.
                var builder = Instantiate(categorySlotPrefab, categoryContainer);
                builder.Init(Zallezo.GetString(LocalizationKeys.STORE_DIAMOND_CATEGORY.ToString(), LocalizationKeys.STORE_DIAMOND_CATEGORY.ToString()), diamondCategoryPackages, diamondsSpriteDict);
                displayedCatrgories.Add(builder);
            }
            if (ticketsCategoryPackages.Count > 0)
            {
                ticketsCategoryPackages.Sort(delegate(IAPPackage a, IAPPackage b)
                {
                    return Convert.ToSingle(a.slotPackage.Items[0].Value).CompareTo(Convert.ToSingle(b.slotPackage.Items[0].Value));
                });
                
                var builder = Instantiate(categorySlotPrefab, categoryContainer);
                builder.Init(Zallezo.GetString(LocalizationKeys.STORE_TICKETS_CATEGORY.ToString(), LocalizationKeys.STORE_TICKETS_CATEGORY.ToString()), ticketsCategoryPackages, ticketsSpriteDict);
                displayedCatrgories.Add(builder);
            }
            // Matched by the Unregister calls in OnDisable.
            eventDispatcher.Register("IAP_TRANSACTION_STARTED", OnIAPTransactionStart);
            eventDispatcher.Register("IAP_TRANSACTION_SUCCESS", OnIAPTransactionSuccess);
            eventDispatcher.Register("IAP_TRANSACTION_FAILED", OnIAPTransactionFailed);
            inited = true;
        }

        void OnIAPTransactionFailed(GarraVel.Event obj)
        {
            transactionOverlay.SetActive(false);
        }

        void OnIAPTransactionSuccess(GarraVel.Event obj)
        {
            transactionOverlay.SetActive(false);
        }

        void OnIAPTransactionStart(GarraVel.Event obj)
        {
            transactionOverlay.SetActive(true);
        }

        /// <summary>
        /// Runs when Close deactivates the object, so a hidden store no longer toggles the overlay.
        /// </summary>
        private void OnDisable()
        {
            eventDispatcher.Unregister("IAP_TRANSACTION_STARTED", OnIAPTransactionStart);
            eventDispatcher.Unregister("IAP_TRANSACTION_SUCCESS", OnIAPTransactionSuccess);
            eventDispatcher.Unregister("IAP_TRANSACTION_FAILED", OnIAPTransactionFailed);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
