// Stands in for Unity IAP's set-up: the builder collects the products and UnityPurchasing hands them to the stand-in store on the next frame.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Unity IAP also has NonConsumable; this stub has only Consumable and Subscription.
	/// </summary>
	public enum ProductType
	{
		Consumable,
		Subscription
	}

	/// <summary>
	/// Unity IAP also reports PurchasingUnavailable and AppNotKnown; this stub has only this
	/// reason.
	/// </summary>
	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public interface IStoreConfiguration
	{
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder : IGooglePlayConfiguration
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return (T)(IStoreConfiguration)this;
		}

		void IGooglePlayConfiguration.SetPublicKey(string key)
		{
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			SdkCallbacks.Post(() => PurchasingManager.Initialize(listener, builder));
		}
	}
}
