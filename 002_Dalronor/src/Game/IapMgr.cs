/*
 * Wraps Unity IAP for a single non-consumable product, p_remove_ads. Init registers the product
 * with a ConfigurationBuilder and starts UnityPurchasing, which calls back into the IStoreListener
 * methods. The controller and extensions arrive in OnInitialized and act as the readiness test for
 * buying and restoring. Outcomes for the product reach subscribers only through
 * BuyProductHandler_RemoveAds: true from ProcessPurchase and false from OnPurchaseFailed.
 */
using RendalioRes;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Dalronor.Game
{
    public class IapMgr : RSSingleton<IapMgr>, IStoreListener
    {
        public delegate void BuyProductDelegate_RemoveAds(bool success);

        /// <summary>
        /// Receives true on a processed purchase and false on a failed one for the remove-ads
        /// product.
        /// </summary>
        public BuyProductDelegate_RemoveAds BuyProductHandler_RemoveAds;

        private IStoreController m_controller;
        private IExtensionProvider m_extensions;
        private ConfigurationBuilder builder;

        private const string m_productRemoveAds = "p_remove_ads";
        
        public void Init()
        {
            // Returns early only after OnInitialized has stored the controller and extensions.
            if (IsInitialized())
            {
                return;
            }

            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Registered as non-consumable, so the store keeps ownership and it can be restored.
            builder.AddProduct(m_productRemoveAds, ProductType.NonConsumable);

            UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized()
        {
            // Both references are set together in OnInitialized.
            return m_controller != null && m_extensions != null;
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_controller = controller;
            m_extensions = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogErrorFormat("[IapMgr] OnInitializeFailed() - error={0}", error);
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.LogWarningFormat("[IapMgr] OnPurchaseFailed() - product={0} reason={1}", i, p);
            if (i.definition.id == m_productRemoveAds)
            {
                BuyProductHandler_RemoveAds?.Invoke(false);
            }
        }


        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Unity IAP also calls this method for restored transactions, so a restore reports
            // true as well.
            string id = e.purchasedProduct.definition.id;

            if (id == m_productRemoveAds)
            {
                BuyProductHandler_RemoveAds?.Invoke(true);
            }
            Debug.LogFormat("[IapMgr] ProcessPurchase() - id={0}", id);

            // Complete tells the store that the transaction is finished right away.
            return PurchaseProcessingResult.Complete;
        }

        #endregion

        /// <summary>
        /// 判斷是否可以回復購買行為.
        /// </summary>
        public bool CanRestorePurchases()
        {
            // Restoring is offered only on iOS and macOS players, where the Apple extension
            // applies.
            return (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.OSXPlayer);
        }

        /// <summary>
        /// 回復購買行為.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                return;
            }

            if (m_extensions != null && CanRestorePurchases())
            {
                var apple = m_extensions.GetExtension<IAppleExtensions>();
                // Restored purchases are delivered through ProcessPurchase; this result callback
                // does nothing.
                apple.RestoreTransactions((result) => {
                    return;
                });
            }
        }

        /// <summary>
        /// 購買去廣告商品.
        /// </summary>
        public void BuyProduct_RemoveAds()
        {
            if (!IsInitialized())
            {
                return;
            }
            var product = m_controller.products.WithID(m_productRemoveAds);
            // The purchase is started only when the store lists the product as available; the
            // result arrives later in ProcessPurchase or OnPurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                m_controller.InitiatePurchase(product);
            }
            else
            {
                Debug.LogWarningFormat("[IapMgr] BuyProduct() - fail: productId={0}", m_productRemoveAds);
            }
        }

        private void LogBuyProduct(Product product)
        {
            Debug.LogFormat("[IapMgr] BuyProduct() - product={0} price={1}",
                    product.definition.id, product.metadata.localizedPrice);
        }
    }
}
