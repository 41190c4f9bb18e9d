// Stand-in for Plugin.InAppBilling (Google Play billing). There is no store here: the product is
// listed, but nothing is ever bought; a purchase is refused as cancelled. Only a test's own call to
// SetPurchaseForTest can put a purchase on record.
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
        private readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();

        public bool IsConnected { get; private set; }

        /// <summary>
        /// For tests only: puts a purchase on record, as a store would after a real payment.
        /// </summary>
        public void SetPurchaseForTest(InAppBillingPurchase purchase) => _purchases.Add(purchase);

        public Task<bool> ConnectAsync()
        {
            IsConnected = true;
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            IsConnected = false;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, string[] productIds)
            => Task.FromResult(productIds.Select(id => new InAppBillingProduct { ProductId = id, Name = id, LocalizedPrice = "€4.99" }));

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            var purchase = _purchases.FirstOrDefault(p => p.ProductId == productId);
            if (purchase == null)
                throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
            return Task.FromResult(purchase);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            => Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToList());

        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(string[] transactionIdentifiers)
        {
            var finalized = new List<(string, bool)>();
            foreach (var id in transactionIdentifiers)
            {
                var purchase = _purchases.FirstOrDefault(p => p.TransactionIdentifier == id);
                if (purchase != null)
                    purchase.IsAcknowledged = true;
                finalized.Add((id, purchase != null));
            }
            return Task.FromResult<IEnumerable<(string, bool)>>(finalized);
        }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }
}
