// Stands in for Unity IAP (UnityEngine.Purchasing; the first commit's DemoInventory lives beside it in the game): the store initialises on the next frame with the game's products at a fixed price per product type; every purchase fails (PaymentDeclined), restore restores nothing, and no receipt verifies. Only a test's call to StandInStore.SucceedNextPurchase() lets the next purchase through, with a receipt that verifies.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PaymentDeclined }
	/// <summary>
	/// There are no members because initialisation never fails here, whereas Unity IAP's enum names
	/// reasons such as PurchasingUnavailable and NoProductsAvailable.
	/// </summary>
	public enum InitializationFailureReason { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public void AddProduct(string id, ProductType type)
		{
			products.Add(new Product(id, type));
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.products);
			StandInFrame.Later(() => listener.OnInitialized(store, store));
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get { return id; } }
		public ProductType type { get; private set; }

		internal ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }

		internal ProductMetadata(string price)
		{
			localizedPriceString = price;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return receipt != null; } }
		public string transactionID { get; internal set; }

		internal Product(string id, ProductType type)
		{
			definition = new ProductDefinition(id, type);
			metadata = new ProductMetadata(type == ProductType.Consumable ? "$0.99" : "$2.99");
		}
	}

	public class ProductCollection
	{
		List<Product> all;

		internal ProductCollection(List<Product> all)
		{
			this.all = all;
		}

		public Product WithID(string id)
		{
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static bool succeedNext;
		static int orders;
		static HashSet<string> paidOrders = new HashSet<string>();
		IStoreListener listener;

		public ProductCollection products { get; private set; }

		internal StandInStore(IStoreListener listener, List<Product> all)
		{
			this.listener = listener;
			products = new ProductCollection(all);
		}

		// For tests only: the next purchase goes through, as if paid, and its receipt verifies.
		public static void SucceedNextPurchase()
		{
			succeedNext = true;
		}

		internal static bool Paid(string orderId)
		{
			return paidOrders.Contains(orderId);
		}

		public void InitiatePurchase(Product product)
		{
			if (!succeedNext)
			{
				StandInFrame.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
				return;
			}
			succeedNext = false;
			string orderId = "GPA.StandIn." + (++orders);
			paidOrders.Add(orderId);
			string json = "{\"orderId\":" + Quote(orderId) + ",\"productId\":" + Quote(product.definition.id) + "}";
			StandInFrame.Later(() =>
			{
				product.transactionID = orderId;
				product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":" + Quote(orderId) + ",\"Payload\":" + Quote("{\"json\":" + Quote(json) + ",\"signature\":\"StandIn\"}") + "}";
				// The result of ProcessPurchase is not read, so a Pending answer leaves nothing
				// pending here, unlike Unity IAP, which holds the transaction until
				// ConfirmPendingPurchase (an empty call in this stub).
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		public void ConfirmPendingPurchase(Product product) { }

		public T GetExtension<T>()
		{
			return (T)(object)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			StandInFrame.Later(() => callback(true));
		}

		static string Quote(string s)
		{
			return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}
	}
}
