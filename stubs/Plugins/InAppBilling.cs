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
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Unknown,
        Purchased,
        Canceled,
        Restored,
        PaymentPending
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
        ServiceUnavailable,
        GeneralError
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;
        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string TransactionIdentifier { get; set; }
        public PurchaseState State { get; set; }
        public bool? IsAcknowledged { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, string[] productIds);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(string[] transactionIdentifiers);
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, string[] productIds)
            => Task.FromResult(productIds.Select(id => new InAppBillingProduct { ProductId = id, Name = id, LocalizedPrice = "€4.99" }));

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
