// Stands in for Unity IAP's UnityPurchasing and the store behind it. The store answers unpaid: every
// purchase ends in OnPurchaseFailed(PaymentDeclined) unless a test has called StoreStandIn.ApproveNextPurchase().
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>Sets up the store with the builder's products and, on the next frame, reports
        /// OnInitialized (or OnInitializeFailed when no product was configured).</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var definition in builder.products) products.Add(new Product(definition));
            var controller = new StandInStoreController(listener, new ProductCollection(products));
            FrameLoop.Post(() =>
            {
                // Fails only when the builder listed no products, since no store is asked; the
                // real Unity IAP asks the store for them and also fails this way when the store
                // returns none.
                if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, controller);
            });
        }
    }

    /// <summary>The only way a stand-in purchase gets paid: a test's own call.</summary>
    public static class StoreStandIn
    {
        static bool s_approveNext;

        /// <summary>Makes the next purchase succeed (ProcessPurchase is called instead of OnPurchaseFailed).</summary>
        public static void ApproveNextPurchase() { s_approveNext = true; }

        internal static bool TakeApproval()
        {
            bool approved = s_approveNext;
            s_approveNext = false;
            return approved;
        }
    }

    class StandInStoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener m_listener;
        readonly HashSet<Product> m_pending = new HashSet<Product>();

        public ProductCollection products { get; private set; }

        public StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            m_listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId, string payload)
        {
            var product = products.WithID(productId);
            if (product == null || !product.availableToPurchase)
            {
                FrameLoop.Post(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (m_pending.Contains(product))
            {
                FrameLoop.Post(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            if (!StoreStandIn.TakeApproval())
            {
                FrameLoop.Post(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            var transactionId = Guid.NewGuid().ToString("N");
            var order = JsonSerializer.Serialize(new Dictionary<string, string> {
                { "orderId", transactionId }, { "productId", productId }, { "developerPayload", payload } });
            var storePayload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", order }, { "signature", "" } });
            product.transactionID = transactionId;
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> {
                { "Store", GooglePlay.Name }, { "TransactionID", transactionId }, { "Payload", storePayload } });
            FrameLoop.Post(() =>
            {
                if (m_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    m_pending.Add(product);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            m_pending.Remove(product);
        }
    }
}
