// Stand-in for the publisher SDK's game data, IAP packages and promotions
// (SpilGames.Unity.Helpers.GameData / IAPPackages / Promotions). The publisher's server defined
// them; here they are read from the data file shipped with the game (see Spil.DataFilePath).
using System;
using System.Collections.Generic;

namespace SpilGames.Unity.Helpers.GameData
{
	public class SpilGameDataHelper
	{
		public List<Currency> Currencies { get; set; } = new List<Currency>();
		public List<Item> Items { get; set; } = new List<Item>();
		public List<Bundle> Bundles { get; set; } = new List<Bundle>();

		public Currency GetCurrency(int id) { return Currencies.Find(c => c.Id == id); }
		public Item GetItem(int id) { return Items.Find(i => i.Id == id); }
		public Item GetItem(string name) { return Items.Find(i => i.Name == name); }
		public Bundle GetBundle(int id) { return Bundles.Find(b => b.Id == id); }
		public Bundle GetBundle(string name) { return Bundles.Find(b => b.Name == name); }
	}

	public class Currency
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int InitialValue { get; set; }
	}

	public class Item
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int InitialValue { get; set; }
	}

	public class Bundle
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public List<BundlePrice> Prices { get; set; } = new List<BundlePrice>();
		public List<BundleItem> Items { get; set; } = new List<BundleItem>();
	}

	public class BundlePrice
	{
		public int CurrencyId { get; set; }
		public int Value { get; set; }
	}

	public class BundleItem
	{
		public int Id { get; set; }
		public int Amount { get; set; }
	}
}

namespace SpilGames.Unity.Helpers.IAPPackages
{
	public class PackagesHelper
	{
		public List<Package> Packages { get; private set; }

		internal PackagesHelper(List<Package> packages) { Packages = packages; }

		public Package GetPackageByPackageId(string packageId) { return Packages.Find(p => p.PackageId == packageId); }
	}

	public class Package
	{
		public string PackageId { get; set; }
		public List<PackageItem> Items { get; set; } = new List<PackageItem>();

		public bool HasActivePromotion()
		{
			return Spil.Instance.GetPromotions().GetPackagePromotion(PackageId) != null;
		}
	}

	public class PackageItem
	{
		public string Id { get; set; }
		public string Value { get; set; }
	}
}

namespace SpilGames.Unity.Helpers.Promotions
{
	public class PromotionsHelper
	{
		readonly List<Promotion> promotions;

		internal PromotionsHelper(List<Promotion> promotions) { this.promotions = promotions; }

		/// <summary>The package's promotion running now, or null.</summary>
		public Promotion GetPackagePromotion(string packageId = null)
		{
			DateTime now = DateTime.UtcNow;
			return promotions.Find(p => p.PackageId == packageId && p.StartDate <= now && now < p.EndDate);
		}
	}

	public class Promotion
	{
		public string PackageId { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public List<ExtraEntity> ExtraEntities { get; set; } = new List<ExtraEntity>();
	}

	public class ExtraEntity
	{
		public int Amount { get; set; }
	}
}
