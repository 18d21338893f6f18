/*
 * Wraps the SDK's game data and player data for bundle and item lookups and purchases. Init marks
 * the shop ready and announces the current bundles; until then each lookup and BuyBundle logs an
 * error and returns null or does nothing. CacheBundles separately fills a name-to-bundle map,
 * which GetItemPrice and BuyItem depend on. BuyItem resolves a name to a bundle id and buys
 * through BuyBundle.
 */
using System;
using System.Collections.Generic;

using SpilGames.Unity;
using SpilGames.Unity.Base;
using SpilGames.Unity.Helpers;
using SpilGames.Unity.Helpers.GameData;
using GarraVel;

using UnityEngine;

namespace Stories
{
	public class StoriesShop
	{
		protected IEventDispatcher eventDispatcher;

		protected Dictionary<string,Bundle> bundleMap = new Dictionary<string,Bundle>(); //для дешифровки имён в ID для внутриигровых покупок
		public readonly string BOOKMARK_ITEM_ID = "Bookmark";

		public StoriesShop()
		{
		}
	
		public bool initialized { get; protected set; }

		public List<Bundle> bundles { 
			get { 
				return Spil.GameData.Bundles; 
			} 
		}
			
		public void Init(IEventDispatcher eventDispatcher)
		{
            initialized = true;

			this.eventDispatcher = eventDispatcher;
			Debug.Log("Stories Shop Initialized");
			eventDispatcher.Dispatch(new ShopEvent(StoriesEvents.BUNDLES_UPDATED,bundles));

		}

		public void CacheBundles()
		{
			// When two bundles share a name, the first one stays. Repeated calls are harmless
			// because names already present are skipped.
			foreach(Bundle bundle in Spil.GameData.Bundles)
			{
				if (!bundleMap.ContainsKey(bundle.Name))
					bundleMap.Add(bundle.Name,bundle);
			}
			Debug.Log("Store caching finished");
		}

		public Item GetItem(int itemID)
		{
			if(initialized) {
				return Spil.GameData.GetItem(itemID);
			} else {
				Debug.LogError("Shop not intialized, can't retreive item");
				return null;
			}
		}
			
		public Item GetItem(string itemName)
		{
			if(initialized) {
				return Spil.GameData.GetItem(itemName);
			} else {
				Debug.LogError("Shop not intialized, can't retreive item");
				return null;
			}
		}

		public Bundle GetBundle(int bundleID)
		{
			if(initialized) {
				return Spil.GameData.GetBundle(bundleID);
			} else {
				Debug.LogError("Shop not intialized, can't retreive bundle");
				return null;
			}
		}

		public Bundle GetBundle(string bundleName)
		{
			if(initialized) {
				return Spil.GameData.GetBundle(bundleName);
			} else {
				Debug.LogError("Shop not intialized, can't retreive bundle");
				return null;
			}
		}
			
		/// <summary>
		/// The reason is sent as its enum name, for example "CHEAT_COMMAND", except ItemBought,
		/// which is sent as "Item bought". The SDK call takes location before reasonDetails.
		/// BUNDLE_BOUGHT is then dispatched with the bundle looked up again by id.
		/// </summary>
		public void BuyBundle(int bundleID, BundleBoughtReason reason, string reasonDetails, string location, string transactionID = "") {
			if(initialized) {
				string strReason = String.Empty;
				if (reason == BundleBoughtReason.ItemBought)
					strReason = "Item bought";
				
				Spil.PlayerData.BuyBundle(bundleID,
					                      !String.IsNullOrEmpty(strReason) ? strReason : reason.ToString(), location, reasonDetails, transactionID);
                eventDispatcher.Dispatch(new ShopEvent(StoriesEvents.BUNDLE_BOUGHT,GetBundle(bundleID)));
			} 
			else {
				Debug.LogError("Shop not intialized, can't buy bundle");
			}
		}

		/// <summary>
		/// Returns -1 for a name not in the cached map, including when CacheBundles has not run.
		/// Otherwise it returns the value of the bundle's first price.
		/// </summary>
		public int GetItemPrice(string itemName)
		{
			if(!bundleMap.ContainsKey(itemName))
			{
				Debug.LogError("Price unknown for item " + itemName);
				return -1;
			}
				
			return bundleMap[itemName].Prices[0].Value;
		}

		public void BuyItem(string itemName, BundleBoughtReason reason, string reasonDetails, string location)
		{
			if(!bundleMap.ContainsKey(itemName))
			{
				Debug.LogError("trying to buy unknown item " + itemName);
				return;
			}

			//save id was used, because savegame token can be sold from any attached chapter (we need to save in which one)
			BuyBundle(bundleMap[itemName].Id, reason, reasonDetails, location, string.Empty);
		}

		/// <summary>
		/// Logs an error when used before Init and returns the same flag.
		/// </summary>
		protected bool CheckInited()
		{
			if(!initialized) {
				Debug.LogError("Trying to use Player Data before it was inited");
			}
			return initialized;
		}

		public enum BundleBoughtReason
		{
			BOUGHT_WITH_DIAMONDS,
            ItemBought,
			CHEAT_COMMAND
		}
    }
}
