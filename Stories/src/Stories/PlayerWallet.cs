/*
 * Keeps a local diamond balance alongside the Spil wallet and broadcasts changes as DiamondsEvent.
 * Init runs once: it loads the balance and subscribes to BUNDLE_BOUGHT, CONNECT_COMPLETE and
 * Spil's player-data updates. After that the balance moves by local arithmetic on adds, spends,
 * bundle purchases and selected data updates, and is reloaded from Spil only on CONNECT_COMPLETE.
 * Add and spend calls made before Init are dropped.
 */
using System;
using GarraVel;
using SpilGames.Unity;
using UnityEngine;

namespace Stories
{
    public class PlayerWallet
    {
        public enum AddCurrencyReason
        {
            IAP,
            CHEAT_COMMAND,
            PushNotificationReward,
            Collection,
            Ads
        }
        public enum SpentCurrencyReason
        {
            PREMIUM_CHOICE,
            BOOKMARK_BOUGHT,
            CHEAT_COMMAND
        }


        protected IEventDispatcher eventDispatcher;

        /// <summary>
        /// Balance returned by diamonds. It is changed locally after each operation rather than
        /// re-read from Spil.
        /// </summary>
        protected int expectedDiamondAmount;
        
        protected readonly int DIAMONDS_ID = 100015;

        public bool initialized { get; protected set; }
        
        public int diamonds {
            get { return expectedDiamondAmount; }
        }
        


        public PlayerWallet()
        {
        }
        
        

        public void Init(IEventDispatcher eventDispatcher) {
            if (initialized) {
                return;
            }

            // Set before subscribing, so a repeated Init returns before registering the handlers a
            // second time.
            initialized = true;

            expectedDiamondAmount = Spil.PlayerData.GetCurrencyBalance(DIAMONDS_ID);
            
            this.eventDispatcher        = eventDispatcher;
            
            Debug.Log("Player Wallet Initialized");
            Debug.Log("Diamonds: " + diamonds);
            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, diamonds));
            eventDispatcher.Register("BUNDLE_BOUGHT", OnBundleBought);
            eventDispatcher.Register("CONNECT_COMPLETE", OnFBConnect);
            Spil.Instance.OnPlayerDataUpdated += OnPlayerDataUpdated;
        }

        private void OnPlayerDataUpdated(string reason, SpilGames.Unity.Base.SDK.PlayerDataUpdatedData updatedData)
        {
            // Only deep-link and daily-bonus updates change the local balance, by the diamond
            // currency's delta: 100 plus a delta of 20 gives 120. DIAMONDS_UPDATED is dispatched
            // for every update, whether or not the balance changed.
            if (reason == "Deeplink From Client" || reason.StartsWith("Daily Bonus"))
            {
                //Update only if is diamonds
                foreach (var currencyData in updatedData.currencies)
                {
                    if (currencyData.id == DIAMONDS_ID)
                    {
                        expectedDiamondAmount += currencyData.delta;
                    }    
                }
                
                
            }
            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, expectedDiamondAmount));
        }

        private void OnBundleBought(GarraVel.Event obj)
        {
            int bundlePrice = 0;
            // Assumes a ShopEvent. If several prices are in diamonds the last one wins, and a
            // bundle with no diamond price subtracts 0; a price of 30 takes 120 down to 90.
            foreach (SpilGames.Unity.Helpers.GameData.BundlePrice price in (obj as ShopEvent).bundle.Prices) {
                if (price.CurrencyId == DIAMONDS_ID) {
                    bundlePrice = price.Value;
                }
            }
            
            expectedDiamondAmount -= bundlePrice;
            
            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, diamonds));
        }

        private void OnFBConnect(GarraVel.Event obj)
        {
            // Replaces the local balance with the Spil balance, discarding any local arithmetic.
            expectedDiamondAmount = Spil.PlayerData.GetCurrencyBalance(DIAMONDS_ID);

            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, diamonds));
        }

        /// <summary>
        /// Mind the parameter order: this enum overload takes reasonDetails before location, while
        /// the string overload below takes location first.
        /// </summary>
        public void AddDiamonds(int amount, AddCurrencyReason reason, string reasonDetails, string location, string transactionID = null){
            if (initialized == false) {
                Debug.Log("Cant add " + amount + " for reason " + reason + ". Not yet initialized");
                return;
            }
            
            expectedDiamondAmount += amount;
            Spil.PlayerData.Wallet.Add(DIAMONDS_ID, amount, reason.ToString(), location, reasonDetails, transactionID);
            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_ADDED",amount,diamonds));
        }

        public void AddDiamonds(int amount, string reason, string location, string reasonDetails, string transactionID = null)
        {
            if (initialized == false)
            {
                Debug.Log("Cant add " + amount + " for reason " + reason + ". Not yet initialized");
                return;
            }

            expectedDiamondAmount += amount;
            Spil.PlayerData.Wallet.Add(DIAMONDS_ID, amount, reason, location, reasonDetails, transactionID);
            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_ADDED",amount,diamonds));
        }
        
        /// <summary>
        /// Spending before Init is ignored without a log. DIAMONDS_SPENT carries the amount spent
        /// and the new balance.
        /// </summary>
        public void SpentDiamonds(int amount, SpentCurrencyReason reason, string location, string transactionID){
            if (initialized == false) {
                return;
            }

            expectedDiamondAmount -= amount;
            
            Spil.PlayerData.Wallet.Subtract(DIAMONDS_ID, amount, reason.ToString(),location);
            eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_SPENT",amount,diamonds));
        }
        
        protected bool CheckInited() {
            if (initialized == false) {
                Debug.LogError("Trying to use Player Data before it was inited");
            }
            return initialized;
        }
    }
}
