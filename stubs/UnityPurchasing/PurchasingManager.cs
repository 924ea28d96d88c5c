// Stands in for Unity IAP's store controller with no store behind it: every purchase the game starts fails; only a test's CompletePurchase delivers one.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public class PurchasingManager : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static PurchasingManager current;
		readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		PurchasingManager(IStoreListener listener, ConfigurationBuilder builder)
		{
			this.listener = listener;
			products = new ProductCollection { all = builder.products.Select(d => new Product { definition = d }).ToArray() };
		}

		internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			current = new PurchasingManager(listener, builder);
			listener.OnInitialized(current, current);
		}

		public void InitiatePurchase(Product product)
		{
			SdkCallbacks.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(IStoreExtension)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			callback(false);
		}

		// Test hook: hands the game's listener a paid purchase of the product with this receipt; false if the store is not initialized or has no such product.
		public static bool CompletePurchase(string productId, string receipt)
		{
			Product product = current == null ? null : current.products.WithID(productId);
			if (product == null) return false;
			product.receipt = receipt;
			product.transactionID = Guid.NewGuid().ToString();
			current.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			return true;
		}
	}
}
