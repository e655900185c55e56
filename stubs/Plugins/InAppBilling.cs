// Stand-in for Plugin.InAppBilling (the store's billing service, not reachable here): it answers unpaid; only a test's own call records a purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, InAppPurchaseConsumable, Subscription }
    public enum PurchaseState { Unknown, Purchased, Canceled, Purchasing, Failed, Restored, Deferred, FreeTrial, PaymentPending, Pending }
    public enum ConsumptionState { NoYetConsumed, Consumed }
    public enum PurchaseError { AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed, ProductRequestFailed, RestoreFailed, UserCancelled, ServiceUnavailable, GeneralError, DeveloperError, ItemUnavailable, AlreadyOwned, NotOwned }

    public class InAppBillingProduct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public string ProductId { get; set; }
        public IList<string> ProductIds { get; set; }
        public bool AutoRenewing { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
        public ConsumptionState ConsumptionState { get; set; }
        public bool? IsAcknowledged { get; set; }
        public string Payload { get; set; }
        public string OriginalJson { get; set; }
        public string Signature { get; set; }
        public int Quantity { get; set; } = 1;
        internal ItemType ItemType;
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message = null, Exception innerException = null)
            : base(message ?? "Purchase failed: " + error, innerException) { PurchaseError = error; }
        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling : IDisposable
    {
        bool InTestingMode { get; set; }
        bool IsConnected { get; }
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null);
        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    /// <summary>
    /// The billing service. Nobody pays here: purchases are cancelled by the user (InAppBillingPurchaseException UserCancelled)
    /// and no purchase exists, unless a test has recorded one with RecordPurchaseForTest. Products are those a test put in Products.
    /// </summary>
    public static class CrossInAppBilling
    {
        static readonly Billing billing = new Billing();
        /// <summary>
        /// Always true here; the plugin reports false on a platform it has no implementation for.
        /// </summary>
        public static bool IsSupported => true;
        public static IInAppBilling Current => billing;
        /// <summary>
        /// Empty here; the plugin disposes its current instance.
        /// </summary>
        public static void Dispose() { }

        /// <summary>The store's product list; empty unless a test sets it.</summary>
        public static IList<InAppBillingProduct> Products { get; } = new List<InAppBillingProduct>();

        /// <summary>For tests only: records that the user paid for a product (it is then owned and a purchase of it succeeds).</summary>
        public static InAppBillingPurchase RecordPurchaseForTest(string productId, ItemType itemType)
        {
            var p = new InAppBillingPurchase
            {
                Id = "test-" + Guid.NewGuid().ToString("N"), ProductId = productId, ProductIds = new List<string> { productId }, TransactionDateUtc = DateTime.UtcNow,
                PurchaseToken = Guid.NewGuid().ToString("N"), State = PurchaseState.Purchased, IsAcknowledged = false, AutoRenewing = itemType == ItemType.Subscription, ItemType = itemType,
            };
            lock (billing.Purchases) billing.Purchases.Add(p);
            return p;
        }

        sealed class Billing : IInAppBilling
        {
            public readonly List<InAppBillingPurchase> Purchases = new List<InAppBillingPurchase>();
            public bool InTestingMode { get; set; }
            public bool IsConnected { get; private set; }

            /// <summary>
            /// Succeeds at once with no store behind it and ignores enablePendingPurchases; the
            /// plugin connects to the platform's billing service and can return false.
            /// </summary>
            public Task<bool> ConnectAsync(bool enablePendingPurchases = true) { IsConnected = true; return Task.FromResult(true); }
            public Task DisconnectAsync() { IsConnected = false; return Task.CompletedTask; }
            public void Dispose() => IsConnected = false;

            void Connected() { if (!IsConnected) throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, "You are not connected to the billing service."); }

            public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
            {
                Connected();
                var ids = new HashSet<string>(productIds ?? new string[0]);
                // itemType is ignored: products come only from Products, matched by ProductId.
                return Task.FromResult<IEnumerable<InAppBillingProduct>>(Products.Where(p => ids.Contains(p.ProductId)).ToList());
            }

            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            {
                Connected();
                lock (Purchases) return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.Where(p => Same(p.ItemType, itemType) && p.ConsumptionState == ConsumptionState.NoYetConsumed).ToList());
            }

            static bool Same(ItemType a, ItemType b) => a == b || a != ItemType.Subscription && b != ItemType.Subscription;

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null)
            {
                Connected();
                InAppBillingPurchase paid;
                // Returns the recorded purchase object itself, the same one on every call, rather
                // than a new transaction from the store.
                lock (Purchases) paid = Purchases.FirstOrDefault(p => p.ProductId == productId && Same(p.ItemType, itemType) && p.ConsumptionState == ConsumptionState.NoYetConsumed);
                if (paid == null) throw new InAppBillingPurchaseException(PurchaseError.UserCancelled, "The user cancelled the purchase (no payment is possible here).");
                return Task.FromResult(paid);
            }

            public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier)
            {
                Connected();
                lock (Purchases)
                {
                    var p = Purchases.FirstOrDefault(x => x.ProductId == productId && (x.PurchaseToken == transactionIdentifier || x.Id == transactionIdentifier) && x.ConsumptionState == ConsumptionState.NoYetConsumed);
                    if (p == null) return Task.FromResult(false);
                    p.ConsumptionState = ConsumptionState.Consumed;
                    return Task.FromResult(true);
                }
            }

            public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
            {
                Connected();
                lock (Purchases)
                    return Task.FromResult<IEnumerable<(string, bool)>>((transactionIdentifier ?? new string[0]).Select(t =>
                    {
                        var p = Purchases.FirstOrDefault(x => x.PurchaseToken == t || x.Id == t);
                        // Acknowledgement is only recorded on the object; nothing reaches a store.
                        if (p != null) p.IsAcknowledged = true;
                        return (t, p != null);
                    }).ToList());
            }
        }
    }
}
