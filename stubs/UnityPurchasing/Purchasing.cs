// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension), a billing
// service. Initialize answers on a later frame with a controller holding the configured products.
// No store is reached and nothing is paid: a purchase fails with PurchasingUnavailable unless a
// test's own call (UnityPurchasing.TestSetPurchaseSucceeds) has set that product to succeed; then
// ProcessPurchase gets a product with a "fake" store receipt. Confirmed purchases are recorded in
// UnityPurchasing.TestConfirmedPurchases. Prices are empty.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, DuplicateTransaction
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}

		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly Product[] products;

		internal ProductCollection(Product[] products) { this.products = products; }

		public Product[] all { get { return products; } }

		public Product WithID(string id) { return Array.Find(products, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
		string GetTransactionReceiptForProduct(Product product);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		StandardPurchasingModule() { }

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		readonly HashSet<ProductDefinition> m_Products = new HashSet<ProductDefinition>();

		ConfigurationBuilder() { }

		/// <summary>
		/// Both modules are ignored in this stub; in Unity IAP the modules set up the stores the
		/// configuration is built for.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public HashSet<ProductDefinition> products { get { return m_Products; } }

		/// <summary>A product id already added is not added again.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			foreach (var p in m_Products) if (p.id == id) return this;
			m_Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static readonly HashSet<string> succeeding = new HashSet<string>();
		static readonly List<string> confirmed = new List<string>();

		/// <summary>Answers the listener on a later frame: initialized with the products, or failed when there are none.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var list = new List<Product>();
			foreach (var d in builder.products)
			{
				list.Add(new Product(d, new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m)) { availableToPurchase = true });
			}
			EngineHost.OnNextFrame(() =>
			{
				if (list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(new Controller(listener, new ProductCollection(list.ToArray())), new Extensions());
			});
		}

		/// <summary>Test only: purchases of this product succeed (with a fake receipt) until TestReset.</summary>
		public static void TestSetPurchaseSucceeds(string productId) { succeeding.Add(productId); }

		/// <summary>Test only: the ids of the products whose purchases were confirmed, in order.</summary>
		public static IList<string> TestConfirmedPurchases { get { return confirmed.AsReadOnly(); } }

		/// <summary>Test only: forgets the settings and the confirmed purchases.</summary>
		public static void TestReset()
		{
			succeeding.Clear();
			confirmed.Clear();
		}

		class Controller : IStoreController
		{
			readonly IStoreListener listener;
			Product pendingPurchase;

			public Controller(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				if (product == null || !product.availableToPurchase)
				{
					EngineHost.OnNextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				if (pendingPurchase != null)
				{
					EngineHost.OnNextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
					return;
				}
				if (!succeeding.Contains(product.definition.id))
				{
					Debug.Log("UnityPurchasing: no store is available, purchase of " + product.definition.id + " not made.");
					EngineHost.OnNextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
					return;
				}
				pendingPurchase = product;
				EngineHost.OnNextFrame(() =>
				{
					product.transactionID = Guid.NewGuid().ToString();
					product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
					if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
						ConfirmPendingPurchase(product);
				});
			}

			public void ConfirmPendingPurchase(Product product)
			{
				if (product == null || product != pendingPurchase) return;
				pendingPurchase = null;
				confirmed.Add(product.definition.id);
			}
		}

		class Extensions : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T ? (T)(object)this : default(T);
			}

			/// <summary>Nothing to restore: the answer is false.</summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				if (callback != null) EngineHost.OnNextFrame(() => callback(false));
			}

			/// <summary>
			/// Always empty in this stub; in Unity IAP, on Apple stores, this gives the receipt of
			/// the product's transaction.
			/// </summary>
			public string GetTransactionReceiptForProduct(Product product) { return string.Empty; }
		}
	}
}
