// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the products and refuses every purchase as unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductDefinition(string id) { this.id = storeSpecificId = id; }
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public bool availableToPurchase { get { return true; } }
		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		readonly List<Product> all = new List<Product>();
		internal ProductCollection(IEnumerable<ProductDefinition> definitions) { foreach (ProductDefinition d in definitions) all.Add(new Product(d)); }
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
			StandInStore store = new StandInStore(listener, new ProductCollection(builder.products));
			StandInStore.current = store;
			// The listener hears at once, inside Initialize; Unity IAP answers later, once the
			// store replies.
			listener.OnInitialized(store, store);
		}
	}

	// The store: nothing is paid here, so every purchase fails; there is nothing to restore.
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		internal static StandInStore current;
		readonly IStoreListener listener;
		public ProductCollection products { get; }

		internal StandInStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }

		public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }

		public void RestoreTransactions(Action<bool> callback) { callback(false); }

		// For tests only: a paid purchase of productId, handed to the game as the store would. Nothing in the game or host calls it.
		public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
		{
			Product product = current.products.WithID(productId);
			if (product == null) throw new ArgumentException("No such product: " + productId);
			return current.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	// Receipt validation is not used by the scripts; this type only lets their `using` compile.
	public class IAPSecurityException : Exception { }
}
