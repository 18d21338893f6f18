/*
 * Tests the wallet, inventory, shop and in-app purchase manager against the publisher SDK and the
 * purchasing stub, with services started anew for each test. Diamonds and Tickets are the
 * publisher's ids for those balances, and the balances start at 20 diamonds and 2 tickets.
 */
using System.Collections.Generic;
using SpilGames.Unity;
using Stories.Tests.Story;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Stories.Tests.Economy
{
	public class WalletShopTests : StoryTest
	{
		const int Diamonds = 100015, Tickets = 100284;

		public WalletShopTests()
		{
			StartServices();
		}

		public override void Dispose()
		{
			base.Dispose();
			// UnityPurchasing keeps its settings and its confirmed list in static fields, so they
			// are cleared here to keep them out of the next test.
			UnityPurchasing.TestReset();
		}

		[Fact]
		public void DiamondsAndTicketsAddedAndSpentAreCountedThroughThePublisher()
		{
			wallet.AddDiamonds(30, PlayerWallet.AddCurrencyReason.IAP, "Store", "test");
			wallet.SpentDiamonds(5, PlayerWallet.SpentCurrencyReason.PREMIUM_CHOICE, "B001", null);
			inventory.AddKeys(3, PlayerInventory.AddItemReason.IAP, "Store", "test");
			inventory.UseKeys(1, PlayerInventory.UseItemReason.START_NEW_CHAPTER.ToString(), "B001", "test");
			// From the starting balances, 20 + 30 - 5 = 45 diamonds and 2 + 3 - 1 = 4 tickets.
			Assert.Equal(45, wallet.diamonds);
			Assert.Equal(4, inventory.keys);
		}

		/// <summary>
		/// The publisher adds 7 to the starting 20: the wallet shows 27 for a deep link or daily
		/// bonus reason, and it stays at 20 for any other reason.
		/// </summary>
		[Theory]
		[InlineData("Deeplink From Client", 27)]
		[InlineData("Daily Bonus 3", 27)]
		[InlineData("Collection", 20)]
		public void WalletCountsRewardsGrantedByThePublisherOnlyForDeepLinksAndDailyBonus(string reason, int seen)
		{
			Spil.PlayerData.Wallet.Add(Diamonds, 7, reason, "server");
			EngineHost.Run(2);

			Assert.Equal(seen, wallet.diamonds);
		}

		[Fact]
		public void ShopBuysABundleWithEnoughDiamondsAndIsRefusedWithout()
		{
			// The first purchase leaves 5 diamonds, too few for a second bundle of 15.
			shop.BuyItem(config.GetBook("book1").characterChapters[0].chapterBuyItem, StoriesShop.BundleBoughtReason.ItemBought, "Chapter", "B001");
			Assert.True(inventory.IsChapterBought("b1_premium"));
			Assert.Equal(5, Spil.PlayerData.GetCurrencyBalance(Diamonds));
			// The first bundle took 15 of the 20 diamonds; the bookmark costs 10, more than the 5
			// left, so buying it is refused.
			Assert.Equal(10, shop.GetItemPrice(shop.BOOKMARK_ITEM_ID));

			shop.BuyItem(shop.BOOKMARK_ITEM_ID, StoriesShop.BundleBoughtReason.ItemBought, "Bookmark bought", "B001");
			// An unknown bundle id is ignored, and its price is reported as -1.
			shop.BuyItem("no such bundle", StoriesShop.BundleBoughtReason.ItemBought, "", "");

			Assert.Equal(5, Spil.PlayerData.GetCurrencyBalance(Diamonds));
			Assert.Equal(0, inventory.bookmarks);
			Assert.Equal(-1, shop.GetItemPrice("no such bundle"));
		}

		[Fact]
		public void StoreInitializesWithThePublisherPackagesAndAPurchaseEndsUnpaid()
		{
			UnityPurchasing.TestReset();
			var seen = new List<string>();
			foreach (string name in new[] { "IAP_INITALIZATION_SUCCESS", "IAP_TRANSACTION_STARTED", "IAP_TRANSACTION_FAILED", "IAP_TRANSACTION_SUCCESS" })
			{
				string n = name;
				Listen(n, e => seen.Add(n));
			}
			var iap = new IAPManager(components);
			iap.Init(events);
			EngineHost.Run(2);
			Assert.True(iap.initialized);
			Assert.Equal(new[] { "diamonds_small" }, iap.googleProductIDs);

			iap.BuyProductID("diamonds_small");
			// No product was set to succeed, so the stub fails the purchase: started and failed
			// fire but success never does, and the balances stay at 20.
			EngineHost.Run(2);

			Assert.Equal(new[] { "IAP_INITALIZATION_SUCCESS", "IAP_TRANSACTION_STARTED", "IAP_TRANSACTION_FAILED" }, seen);
			Assert.Equal(20, wallet.diamonds);
			Assert.Equal(20, Spil.PlayerData.GetCurrencyBalance(Diamonds));
			Assert.Empty(UnityPurchasing.TestConfirmedPurchases);
		}

		[Fact]
		public void APurchaseTheStoreLetsSucceedCreditsThePackageDiamondsAndIsConfirmed()
		{
			UnityPurchasing.TestReset();
			UnityPurchasing.TestSetPurchaseSucceeds("diamonds_small");
			// The app flow, as the start registers it (here on no screen yet).
			components.Register(new GarraVel.StateMachine());
			var iap = new IAPManager(components);
			iap.Init(events);
			EngineHost.Run(2);

			iap.BuyProductID("diamonds_small");
			EngineHost.Run(2);

			// 20 + 50 = 70, so diamonds_small credits 50; the stub lists the purchase as confirmed
			// only once ConfirmPendingPurchase gets the pending product.
			Assert.Equal(70, wallet.diamonds);
			Assert.Equal(70, Spil.PlayerData.GetCurrencyBalance(Diamonds));
			Assert.Equal(new[] { "diamonds_small" }, UnityPurchasing.TestConfirmedPurchases);
		}
	}
}
