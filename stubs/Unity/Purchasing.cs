// Stand-in for the Unity IAP store (UnityEngine.Purchasing). Billing is not rebuilt: the store answers every
// purchase unpaid. Only a test's own call to Approve makes it approve one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    /// <summary>A product's ids in the app stores; this desktop store knows products by their own id.</summary>
    public class IDs : IEnumerable
    {
        public void Add(string id, string store) { }

        public IEnumerator GetEnumerator() { yield break; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> products = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public void AddProduct(string id, ProductType type, IDs storeIDs) { products.Add(id); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get { return id; } }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        /// <summary>
        /// This is always true here; Unity IAP takes it from the store's product data.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> all;

        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        static IStoreListener listener;
        static Store store;
        static readonly HashSet<string> receipts = new HashSet<string>();

        /// <summary>Makes the builder's products, with the receipts of earlier approved purchases, and reports them.</summary>
        public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
        {
            // OnInitialized is called at once, before Initialize returns, whereas Unity IAP
            // reports initialization later, once the store has answered.
            listener = storeListener;
            store = new Store();
            store.products.all = builder.products.Select(id => new Product { definition = new ProductDefinition { id = id }, hasReceipt = receipts.Contains(id) }).ToList();
            listener.OnInitialized(store, store);
        }

        /// <summary>For a test's own call only: the store approves the purchase of that product.</summary>
        public static void Approve(string productId)
        {
            var product = store.products.WithID(productId);
            product.hasReceipt = true;
            receipts.Add(productId);
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        class Store : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                Console.WriteLine("store: purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            /// <summary>This desktop store has no platform extensions.</summary>
            public T GetExtension<T>() { return default(T); }
        }
    }
}
