// Stands in for Unity IAP's public types (UnityEngine.Purchasing) that PurchaseService uses.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable is defined in this stub; Unity IAP's ProductType also has NonConsumable and
    /// Subscription.
    /// </summary>
    public enum ProductType { Consumable }

    public enum FakeStoreUIMode { StandardUser }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason error);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>Store-specific ids of one product: store name to id.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

        public void Add(string id, string store) { m_ids[store] = id; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        internal IDs storeIDs;

        internal ProductDefinition(string id, IDs storeIDs)
        {
            this.id = id;
            this.storeIDs = storeIDs;
        }
    }

    /// <summary>The stand-in store knows no prices: every product is listed at 0.</summary>
    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
            // Every product is available to purchase in this stub, while Unity IAP sets this from
            // the store's answer.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> m_products;

        internal ProductCollection(List<Product> products) { m_products = products; }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id)
        {
            return m_products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        static StandardPurchasingModule s_instance;

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance()
        {
            return s_instance ?? (s_instance = new StandardPurchasingModule());
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            // The module is ignored in this stub; Unity IAP builds the configuration from it.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            // The type argument is dropped here, so definitions carry no type, unlike Unity IAP,
            // whose ProductDefinition keeps it.
            products.Add(new ProductDefinition(id, storeIDs));
            return this;
        }
    }
}
