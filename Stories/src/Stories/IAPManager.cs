/*
 * Runs in-app purchasing on Unity Purchasing. It registers each package id supplied by the Spil
 * SDK as a consumable product, receives store callbacks as the IStoreListener, and turns completed
 * purchases into diamonds or keys. Init must run first, because it stores the event dispatcher
 * that every callback uses and then starts store initialization. A purchase flows from an
 * IAP_PACKAGE_CLICKED event through BuyProductID to the store and back into ProcessPurchase.
 * ConsumePurchase then matches the Spil package, confirms the transaction and tracks it, and
 * ProcessPackage derives a tracking location from the current game state and credits PlayerWallet
 * or PlayerInventory.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GarraVel;
using GarraVel.SFX;
using Newtonsoft.Json;
using SpilGames.Unity;
using SpilGames.Unity.Base.Implementations.Tracking;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Helpers.IAPPackages;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Stories
{
    public class IAPManager: IStoreListener {
        /// <summary>
        /// Set by Init. Every store callback dispatches its IAP_* event through it, so it must be
        /// assigned before the store reports back.
        /// </summary>
        protected IEventDispatcher eventDispatcher;
        private IStoreController m_StoreController;          // The Unity Purchasing system.
        private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems
        
        /// <summary>
        /// Filled by InitializePurchasing from the Spil package list on every platform; these are
        /// the product ids registered with the configuration builder.
        /// </summary>
        public string[] googleProductIDs;              // Product ID values for Google Play store
        public string[] appleProductIDs;               // Product ID values for Apple App store

        protected GameComponents gameComponents;
        protected PlayerInventory inventory;
        protected PlayerWallet wallet;
        protected StoriesTraverser traverser;
        
        /// <summary>
        /// Spil item ids that ConsumePurchase and ProcessPackage compare, as strings, against
        /// package item ids to choose the tracking reason and whether diamonds or keys are
        /// credited.
        /// </summary>
        protected readonly int DIAMONDS_ID = 100015;
        protected readonly int KEYS_ID = 100284;

        
        /// <summary>
        /// Product id of the latest BuyProductID call, written before any check on whether the
        /// purchase can go ahead.
        /// </summary>
        private string lastProductSKU          = string.Empty;
        /// <summary>
        /// Maps store-specific product id to localized price string, and is rebuilt by
        /// StoreProductPrices each time the store initializes.
        /// </summary>
        private Dictionary<string, string> packageCosts = new Dictionary<string, string>();

        /// <summary>
        /// Both fields are assigned only in OnInitialized, so this stays false until the store has
        /// reported success.
        /// </summary>
        public bool initialized {
            get {
                // NOTE: if m_StoreController and m_StoreExtensionProvider are initialized, then we are good to go
                return m_StoreController != null && m_StoreExtensionProvider != null;
            }
        }
        
        /// <summary>
        /// Only keeps the component registry; inventory and wallet are resolved later, in Init.
        /// </summary>
        public IAPManager(GameComponents gameComponent) {
            gameComponents = gameComponent;
        }
        
        /// <summary>
        /// Order matters: the dispatcher is stored before InitializePurchasing because
        /// OnInitialized and OnInitializeFailed dispatch through it. The null check stops a second
        /// store initialization when the controller already exists.
        /// </summary>
        public void Init(IEventDispatcher eventDispatcher) {
            this.eventDispatcher = eventDispatcher;
            inventory            = gameComponents.Get<PlayerInventory>();
            wallet               = gameComponents.Get<PlayerWallet>();
            if(m_StoreController == null){
                InitializePurchasing();
            }
            eventDispatcher.Register("IAP_PACKAGE_CLICKED", OnIAPTransactionStart);
        }

        private void OnIAPTransactionStart(GarraVel.Event obj)
        {
            // Assumes the event is an IAPEvent carrying a product; the product's definition id is
            // what BuyProductID looks up.
            IAPEvent iapEvent =  obj as IAPEvent;
            BuyProductID(iapEvent.product.definition.id);
        }

        public void InitializePurchasing(){

            // Returns early once the store is up, so repeated calls do not register the products
            // again.
            if (initialized)
            {
                return;
            }
            
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            
            // Product ids come from the Spil package list, in its order. Each one becomes a
            // consumable, so the same package can be bought any number of times.
            PackagesHelper packages = Spil.Instance.GetPackages();
            googleProductIDs = new string[packages.Packages.Count];
            for (int i = 0; i < packages.Packages.Count; i++)
            {
                googleProductIDs[i] = packages.Packages[i].PackageId;
            }

            for (int i = 0; i < googleProductIDs.Length; i++)
            {
                builder.AddProduct(googleProductIDs[i], ProductType.Consumable);
            }
               
            
            // Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }
        
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions){

            // Assigning both makes the initialized property true.
            m_StoreController      = controller;
            m_StoreExtensionProvider = extensions;

            // Prices are cached before the success event goes out.
            StoreProductPrices();
            
            Debug.Log("IAPManager Initialized");
            eventDispatcher.Dispatch(new IAPEvent("IAP_INITALIZATION_SUCCESS"));

            
        }
        
        /// <summary>
        /// Does nothing until the store is initialized, and acts only on iPhone or macOS players;
        /// other platforms just log.
        /// </summary>
        public void RestorePurchases() {
            if (!initialized) {
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
                
                IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // The callback runs once restoration finishes. Each product with a non-empty App
                // Store receipt is reported to Spil tracking as restored, with the product's
                // transaction id and receipt.
                apple.RestoreTransactions(result => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases
                    // are available to be restored.
                    // Unpacking purchases 
                    foreach (var product in m_StoreController.products.all) {
                        // Receipt will be returned if an item has been purchased and is to be restored
                        string receipt = apple.GetTransactionReceiptForProduct(product);
                        if (!string.IsNullOrEmpty(receipt)) {
                            SpilTracking.
                                IAPRestored(product.definition.id, product.transactionID, product.receipt).
                                Track(); 
                        }
                    }
                    
                    Debug.Log("RestorePurchases continuing: " + result +
                              ". If no further messages, no purchases available to restore.");
                });
            }
            else {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
        
        //  
        // --- IStoreListener
        //
        public void OnInitializeFailed(InitializationFailureReason error){
            // Only logs and reports failure. The controller stays null, so initialized stays false
            // and BuyProductID and RestorePurchases will not act.
            Debug.LogError("IAPManager initialization FAIL: Exception occured. " + error);
            eventDispatcher.Dispatch(new IAPEvent("IAP_INITALIZATION_FAILED"));
        }

        //Store product prices and codes
        private void StoreProductPrices()
        {
            // Cleared first so that a repeated initialization does not call Dictionary.Add with
            // keys that are already present.
            packageCosts.Clear();

            for (int i = 0; i < m_StoreController.products.all.Length; i++)
            {
                // Dictionary.Add throws if two products share a store-specific id.
                packageCosts.Add(m_StoreController.products.all[i].definition.storeSpecificId, m_StoreController.products.all[i].metadata.localizedPriceString);
            }

        }
        
        /// <summary>
        /// IAP_TRANSACTION_STARTED is dispatched before any check, so listeners receive it even
        /// when no purchase is attempted. The failure branches below only log;
        /// IAP_TRANSACTION_FAILED comes from OnPurchaseFailed.
        /// </summary>
        public void BuyProductID(string productId){
            eventDispatcher.Dispatch(new IAPEvent("IAP_TRANSACTION_STARTED"));

            lastProductSKU = productId;
            try{
                if (initialized) {
                    Product product = m_StoreController.products.WithID(productId);
                    
                    // A product the controller does not know, or one not available to purchase, is
                    // never sent to the store.
                    if (product != null && product.availableToPurchase) {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        // The outcome comes back asynchronously through ProcessPurchase or
                        // OnPurchaseFailed.
                        m_StoreController.InitiatePurchase(product);
                    }
                    else {
                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else {
                    Debug.Log("BuyProductID FAIL. IAPManager not initialized.");
                }
            }
            catch (Exception e) {
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            }
        }
        
        /// <summary>
        /// Called by Unity Purchasing for each completed purchase. It takes a purchase token from
        /// the receipt, uses that token as the transaction id when none is given, plays the reward
        /// sound and dispatches IAP_TRANSACTION_SUCCESS. ConsumePurchase then confirms and credits
        /// the purchase.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args){
            string purchaseToken = null;
            
            Debug.LogWarning("IAP - PROCESS PURCHASE");
            Debug.Log(args.purchasedProduct.receipt);

            // The Unity receipt is a JSON object: its Store field names the store, and its Payload
            // holds the store's own data as a string.
            var receipt = JsonConvert.DeserializeObject<Dictionary<string, object>>(args.purchasedProduct.receipt);
            
            string payload = receipt["Payload"].ToString();
            // JSONObject parses that payload so its fields can be read by name.
            JSONObject jsonPayload = new JSONObject(payload,-2,false,false);
            JSONObject purchaseInfo = null;
            
            if ((string)receipt["Store"] != "fake") // Means that the purchase is not simulated and is real - use android inapp-billing specific information
            {
                //Accessing json receipt information
                string purchaseInfoJSONString = jsonPayload.GetField("json").str;

                // Backslashes are stripped so the nested, escaped json string parses as an object;
                // that object carries the purchaseToken field read below.
                purchaseInfoJSONString = purchaseInfoJSONString.Replace("\\", string.Empty);
                purchaseInfo           = new JSONObject(purchaseInfoJSONString,-2,false,false);
            }


            string transactionId   = args.purchasedProduct.transactionID;

            // Simulated purchases get the literal FAKETOKEN; real ones use the purchaseToken field
            // of the nested purchase data.
            purchaseToken = purchaseInfo == null ? "FAKETOKEN" : purchaseInfo.GetField("purchaseToken").str;

            // set transactionId to token if none given (e.g. Google based packages)
            if (transactionId == null || transactionId.Equals(string.Empty)) {
                transactionId = purchaseToken;
            }
            
            
            // The sound and the success event fire before ConsumePurchase, so they go out even if
            // no Spil package matches the product.
            SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.ITEM_ADDED_TO_ACCOUNT);
            eventDispatcher.Dispatch(new IAPEvent("IAP_TRANSACTION_SUCCESS",args.purchasedProduct));
            
            ConsumePurchase(args.purchasedProduct.definition.storeSpecificId, transactionId,
                purchaseToken);
            // Pending tells Unity Purchasing the transaction is not finished here. ConsumePurchase
            // confirms it through ConfirmPendingPurchase when a matching package is found.
            return PurchaseProcessingResult.Pending;

            
        }

        /// <summary>
        /// Pairs the store product and the Spil package that share one id. Requires an initialized
        /// store, because m_StoreController is dereferenced without a check.
        /// </summary>
        public IAPPackage GetIAPPackage(string productID){
            PackagesHelper packages = Spil.Instance.GetPackages();
            Product product         = m_StoreController.products.WithID(productID);
            Package package         = packages.GetPackageByPackageId(productID);
            
            
            IAPPackage iapPackage = new IAPPackage(product,package);
            
            return iapPackage;
        }

        public List<IAPPackage> GetAllIAPPackages()
        {
            // Returns null rather than an empty list when the store is not initialized, so callers
            // must check for null.
            if ( m_StoreController == null)
            {
                Debug.LogError("Shop not initialized (m_StoreController), inaps not available");
                return null;
            }
            List<IAPPackage> iapPackages = new List<IAPPackage>();
            PackagesHelper packages      = Spil.Instance.GetPackages();

            // One entry per Spil package, in package-list order.
            for (int i = 0; i < packages.Packages.Count; i++)
            {
                iapPackages.Add(GetIAPPackage(packages.Packages[i].PackageId));
            }

            return iapPackages;
        }
        
        /// <summary>
        /// Finds the Spil package whose PackageId equals the given id, confirms the pending store
        /// transaction, computes the amount to grant, tracks the purchase and credits it. Returns
        /// false, with nothing confirmed, when no package matches.
        /// </summary>
        private bool ConsumePurchase(string storeSpecificID, string transactionId, string token = null)
        {
            Debug.LogWarning("IAP - CONSUME PURCHASE - STORE ID: " + storeSpecificID + " TRANSACTION ID: " + transactionId + " TOKEN ID: " + token );
            
            
            PackagesHelper packages = Spil.Instance.GetPackages();

            Debug.LogWarning(packages.Packages.Count);

            for (int i = 0; i < packages.Packages.Count; i++)
            {
                Package package = packages.Packages[i];
                if (storeSpecificID == package.PackageId)
                {
                    
                    // Confirmation uses the store product looked up by the same id.
                    Product product = GetIAPPackage(storeSpecificID).nativeShopProduct;
                    m_StoreController.ConfirmPendingPurchase(product);

                    // The amount is the first item's value text with .0 removed: 500.0 becomes
                    // 500. int.Parse throws on any other non-integer text.
                    int amount = int.Parse(package.Items[0].Value.Replace(".0", string.Empty));
                    
                    // add active package bonus (from promotion) when present
                    if (package.HasActivePromotion()) {
                        var packagePromotion = Spil.Instance.GetPromotions().GetPackagePromotion(package.PackageId);
                        // Only the first extra entity of the promotion is added; with a bonus of
                        // 50, the 500 above becomes 550.
                        amount += packagePromotion.ExtraEntities[0].Amount;
                    }

                    foreach (PackageItem item in package.Items)
                    {
                        
                        
                        
                        string trackingReason = string.Empty;
                        // Item ids are strings, so the numeric constants are converted before
                        // comparing. Any other id keeps an empty tracking reason.
                        if (item.Id == DIAMONDS_ID.ToString()){
                            
                            trackingReason = "diamondPurchase";
                            
                        }
                        else if(item.Id == KEYS_ID.ToString()) {
                            trackingReason = "ticketPurchase";
                        }
                        
                        SpilTracking.BaseIAPPurchased trackEvent =SpilTracking.
                            IAPPurchased(storeSpecificID, transactionId).
                            AddLocation("Store").
                            AddReason(trackingReason);


                        // The token is attached only when present; the duplicate-transaction path
                        // in OnPurchaseFailed passes null.
                        if (!string.IsNullOrEmpty(token))
                        {
                            trackEvent.AddToken(token);
                        }

                        trackEvent.Track(); 
                        // Tracking happens before crediting. The method returns true during the
                        // first pass of the loop, so only package.Items[0] is tracked and
                        // credited.
                        ProcessPackage(storeSpecificID, amount, transactionId, item.Id, token);
                        
                        
                        Debug.LogWarning("IAP - PROCCESSING PACKAGE PURCHASE - STORE ID: " + storeSpecificID + " TRANSACTION ID: " + transactionId + " TOKEN ID: " + token );
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Derives the tracking reason and location from the state machine's current state, then
        /// credits the amount as diamonds or keys depending on itemId; any other itemId credits
        /// nothing. When no listed state matches, both strings stay empty.
        /// </summary>
        private void ProcessPackage(string sku, int amount, string transactionId, string itemId, string token = null)
        {
            GameStateDataSynchronizer dataSynchronizer = gameComponents.TryGet<GameStateDataSynchronizer>();
            StoriesTraverser traverser = gameComponents.TryGet<StoriesTraverser>();
            StateMachine stateMachine = gameComponents.TryGet<StateMachine>();
            string reason = string.Empty;
            string location = string.Empty;

            // Inside gameplay, an open shop counts as a store purchase. Otherwise the location is
            // built from the current book and chapter, or from the current node's premium action.
            if (stateMachine.CurrentStateName == "Gameplay")
            {
                GameplayState gameplayState = stateMachine.CurrentState as GameplayState;
                
                if (gameplayState.IsShopActive())
                {
                    reason = "Shop";
                    location = "Store";
                }
                else
                {
                    reason = "Within Dialog";
                    
                    if (string.IsNullOrEmpty(traverser.GetCurrentNodeAction()))
                    {
                        //NPC does not have any premium choices
                        string bookId = dataSynchronizer.currentBook.bookId;
                        // Keeps the first run of digits: a book id of 'book12' gives 12, which
                        // with chapter 3 becomes B012_C003_CUSTOMIZATION.
                        bookId = Regex.Match(bookId, @"\d+").Value;

                        string chapterId = dataSynchronizer.currentChapter.chapterId.ToString("D3");
                        location = "B"+int.Parse(bookId).ToString("D3")+"_C"+chapterId + "_CUSTOMIZATION";

                        
                    }
                    else
                    {
                        // The action text before '=' holds two dot-separated parts. For
                        // 'bk7.abcd12=next', bookId becomes 7 and 'abcd12' gets an underscore at
                        // index 4, giving B007_abcd_12. Insert throws if the second part is
                        // shorter than four characters.
                        string[] actionWithNextNode = traverser.GetCurrentNodeAction().Split('=');
                        string[] premiumActionInfo = actionWithNextNode[0].Split('.');
                    
                        string bookId = Regex.Match(premiumActionInfo[0], @"\d+").Value;
                        
                        string premiumBookLocation = "B" + int.Parse( bookId).ToString("D3") + "_" + premiumActionInfo[1].Insert(4, "_");

                        location = premiumBookLocation;
                        
                    }
                }

            }
            else if (stateMachine.CurrentStateName == "ChapterViewer")
            {
                ChapterViewer chapterViewer = stateMachine.CurrentState as ChapterViewer;
                // Same digit extraction as above, with no chapter part: 'book12' gives B012.
                string bookId = Regex.Match(chapterViewer.BookId, @"\d+").Value;
                string premiumBookLocation = "B" + int.Parse( bookId).ToString("D3");
                reason = "Within Book";
                location = premiumBookLocation;
            }
            else if (stateMachine.CurrentStateName == "Book Viewer")
            {
                reason = "Within Book";
                // The literal text 'null' is sent as the location here, not a null reference.
                location = "null";
            }
            else if (stateMachine.CurrentStateName == "StoreViewer")
            {
                reason = "Shop";
                location = "Store";
            }
            

            Debug.LogWarning("IAP - ADDING ITEMS FROM PACKAGE");
            // These calls use the string overloads of AddDiamonds and AddKeys: IAP as the reason,
            // then the location, then the state-derived reason as details.
            if (itemId == DIAMONDS_ID.ToString())
            {
                wallet.AddDiamonds(amount, "IAP", location, reason,transactionId);

            }
            else if (itemId == KEYS_ID.ToString())
            {
                inventory.AddKeys(amount, "IAP", location, reason, transactionId);
            }
        }
            
        /// <summary>
        /// Tracks the failure under the store-specific id, then dispatches IAP_TRANSACTION_FAILED
        /// with the product.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason){
            SpilTracking.IAPFailed(product.definition.storeSpecificId, failureReason.ToString()).Track();

            eventDispatcher.Dispatch(new IAPEvent("IAP_TRANSACTION_FAILED", product));
            //If the failureReason is DuplicateTransaction is because an item have been bought and is still on the queue
            //We should consider that what's on the queue are Credit Packages only, because items do trigger server calls which will take more time than we need here
            //Otherwise the player will stay in a loop of Duplicate Purchase errors
            if(failureReason == PurchaseFailureReason.DuplicateTransaction){
                // ConsumePurchase matches definition.id against the Spil package ids and, on a
                // match, confirms and credits the queued purchase. The null token means tracking
                // is sent without one.
                ConsumePurchase(product.definition.id, product.transactionID,null);
            }
        }
    }
}
