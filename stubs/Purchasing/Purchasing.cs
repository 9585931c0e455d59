// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): a billing stand-in that
// answers unpaid. It initialises a frame after it is asked, lists the catalogue's products as on sale with no
// receipt, and fails every purchase (PaymentDeclined) and every restore, a frame after each request. Only a
// test's own call (StandInStore.ApprovePurchases) makes it approve a purchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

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
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IPurchasingModule { }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        /// <summary>
        /// The currency code is fixed at JPY for every product in this stub, whereas Unity IAP
        /// reports the store's currency for each product.
        /// </summary>
        public string isoCurrencyCode { get { return "JPY"; } }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        /// <summary>
        /// Every product gets the same price (¥120), its id as its title and an empty description,
        /// where Unity IAP fills these from the store's listing.
        /// </summary>
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata { localizedPriceString = "¥120", localizedPrice = 120m, localizedTitle = definition.id, localizedDescription = "" }; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Every product is on sale in this stub and none holds a receipt or transaction ID,
        /// whereas Unity IAP reports these from the store.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return false; } }
        public string receipt { get { return null; } }
        public string transactionID { get { return null; } }
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products;
        internal ProductCollection(IEnumerable<Product> products) { m_Products = products.ToList(); }
        public Product[] all { get { return m_Products.ToArray(); } }
        public HashSet<Product> set { get { return new HashSet<Product>(m_Products); } }
        public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return m_Products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) m_Ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored in this stub.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store-specific ID is always the product id, because the IDs argument is ignored;
            // Unity IAP takes the ID given for the current store.
            m_Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
        /// <summary>
        /// Whatever configuration type is asked for, this stub returns a Google Play configuration
        /// whose SetPublicKey does nothing.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)new GooglePlayConfiguration(); }
        class GooglePlayConfiguration : IGooglePlayConfiguration { public void SetPublicKey(string key) { } }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.m_Products.Select(d => new Product(d)));
            StandInStore.Later(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store: it answers a frame after each request, and every purchase and restore fails.</summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>Only a test sets this: purchases are then approved.</summary>
        public static bool ApprovePurchases { get; set; }

        readonly IStoreListener m_Listener;
        internal StandInStore(IStoreListener listener, IEnumerable<Product> products) { m_Listener = listener; this.products = new ProductCollection(products); }
        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (ApprovePurchases) Later(() => m_Listener.ProcessPurchase(new PurchaseEventArgs(product)));
            else Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        /// <summary>
        /// The store itself serves as every extension here, where Unity IAP gives the current
        /// store's own extension object.
        /// </summary>
        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
        public void RestoreTransactions(Action<bool> callback) { Later(() => callback(false)); }

        internal static void Later(Action action)
        {
            GameObject host = GameObject.Find("StandInStore") ?? new GameObject("StandInStore", typeof(Runner));
            Object.DontDestroyOnLoad(host);
            host.GetComponent<Runner>().m_Pending.Add(action);
        }

        class Runner : MonoBehaviour
        {
            internal readonly List<Action> m_Pending = new List<Action>();
            void Update()
            {
                Action[] due = m_Pending.ToArray();
                m_Pending.Clear();
                foreach (Action a in due) a();
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Receipt validation: the game imports the namespace and validates nothing.</summary>
    public class IAPSecurityException : Exception { }
}
