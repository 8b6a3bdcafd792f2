// Stand-in for Unity IAP's products (UnityEngine.Purchasing.Product, ProductDefinition, ProductMetadata, ProductCollection, ProductType).
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
            storeSpecificId = id;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string title, decimal price)
        {
            localizedTitle = title;
            localizedDescription = "";
            // Price text and currency are fixed to US dollars here; Unity IAP gets them from the
            // store.
            localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            localizedPrice = price;
            isoCurrencyCode = "USD";
        }

        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string localizedPriceString { get; }
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        /// <summary>
        /// Receipt and transaction id stay null here; Unity IAP fills them after a purchase.
        /// </summary>
        public string receipt { get; }
        public string transactionID { get; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }
}
