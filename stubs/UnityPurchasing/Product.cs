// Stands in for Unity IAP's products: definition, metadata, receipt and the controller's product collection.
using System.Linq;

namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
		public ProductType type;
	}

	public class ProductMetadata
	{
		public string isoCurrencyCode = string.Empty;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public string receipt;
		public string transactionID;

		public bool hasReceipt
		{
			get { return !string.IsNullOrEmpty(receipt); }
		}
	}

	public class ProductCollection
	{
		public Product[] all;

		/// <summary>
		/// Matches id only; Unity also tries store-specific ids.
		/// </summary>
		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}
}
