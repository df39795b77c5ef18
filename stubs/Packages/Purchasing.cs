// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: it initializes with the
// products the builder names, and every purchase answers unpaid (OnPurchaseFailed). Only a test's
// own call to ApproveNextPurchase makes the next purchase go through (ProcessPurchase). Apple's
// restore answers that nothing was restored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        PaymentDeclined,
        UserCancelled,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        /// <summary>
        /// Metadata is never filled, so localizedPrice stays 0 for every product; Unity IAP fills
        /// it with the store's price when it initializes.
        /// </summary>
        public ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;

        public override string ToString() { return definition.id; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_products = new List<Product>();

        public Product WithID(string id) { return m_products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection m_products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.m_products.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool s_approveNext;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.m_products);
            Debug.LogFormat("[Purchasing] initialized: {0}", string.Join(", ", builder.m_products.m_products));
            // OnInitialized runs before Initialize returns, whereas Unity IAP calls it later, once
            // the store has answered.
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// For tests only: the next purchase is paid.
        /// </summary>
        public static void ApproveNextPurchase() { s_approveNext = true; }

        internal static void ResetStore() { s_approveNext = false; }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener m_listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                m_listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                bool paid = s_approveNext;
                s_approveNext = false;
                Debug.LogFormat("[Purchasing] purchase {0}: {1}", product, paid ? "paid" : "unpaid");
                // The returned PurchaseProcessingResult is ignored here, so Pending and Complete
                // act alike; in Unity IAP, Pending leaves the transaction open until
                // ConfirmPendingPurchase is called.
                if (paid) m_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[Purchasing] restore: nothing to restore");
                callback(false);
            }
        }
    }
}
