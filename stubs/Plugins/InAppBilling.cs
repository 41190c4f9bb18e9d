// Stand-in for Plugin.InAppBilling (Google Play billing). There is no store here: the product is
// listed, but nothing is ever bought; a purchase is refused as cancelled and none is on record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase
    }

    /// <summary>
    /// The values keep their numbers, so the default (0) stays no state: a purchase left unset is
    /// never taken as bought.
    /// </summary>
    public enum PurchaseState
    {
        Purchased = 1,
        Restored = 3,
        PaymentPending = 4
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        ProductRequestFailed,
        RestoreFailed,
        UserCancelled,
        InvalidProduct,
        ItemUnavailable,
        ServiceUnavailable
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;
        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string TransactionIdentifier { get; set; }
        public PurchaseState State { get; set; }
        public bool? IsAcknowledged { get; set; }
    }

    public class InAppBillingImplementation
    {
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, string[] productIds)
            => Task.FromResult(productIds.Select(_ => new InAppBillingProduct { LocalizedPrice = "€4.99" }));

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
            => throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            => Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());

        /// <summary>
        /// No purchase is on record, so none can be finalized.
        /// </summary>
        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(string[] transactionIdentifiers)
            => Task.FromResult(transactionIdentifiers.Select(id => (id, false)));
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }
}
