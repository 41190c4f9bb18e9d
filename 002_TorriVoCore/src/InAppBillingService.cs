/*
 * Wraps the in-app billing plugin for the single "pro" product: it fetches the product's store
 * info, buys it, and checks whether it was already bought. Every method connects, does its work
 * and disconnects in a finally block, so the connection closes on success, early return and
 * exception alike. Failures never throw to the caller; they return null or NotPurchased and leave
 * a message in LastExceptionMessage, which each call clears first. On Android, unacknowledged
 * purchases are finalized before they count as purchased.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Plugin.InAppBilling;

namespace TorriVo.Core
{
    public class InAppBillingService : IInAppBillingService
    {
        private const string _kProId = "pro";

        /// <summary>
        /// Holds the message from the latest call's exception, or null if that call raised none;
        /// billing errors get a mapped text and other exceptions their raw message.
        /// </summary>
        public string LastExceptionMessage { get; private set; }

        public async Task<InAppBillingProduct> FetchProductInfoAsync()
        {
            var billing = CrossInAppBilling.Current;
            LastExceptionMessage = null;
            try
            {
                // A failed connection returns null without setting LastExceptionMessage; the
                // finally block still disconnects.
                if (!await billing.ConnectAsync())
                    return null;
                // Only the pro id is requested, so the first product is it, and an empty result
                // gives null.
                var products = await billing.GetProductInfoAsync(ItemType.InAppPurchase, new[] { _kProId });
                return products.FirstOrDefault();
            }
            catch (InAppBillingPurchaseException ex)
            {
                OnPurchaseException(ex);
            }
            catch (System.Exception ex)
            {
                // Non-billing exceptions keep their raw message and are logged as errors, while
                // billing errors are logged as warnings.
                Dlog.Error("Issue connecting: " + ex);
                LastExceptionMessage = ex.Message;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            return null;
        }

        public async Task<PurchaseResult> PurchaseItemAsync()
        {
            var billing = CrossInAppBilling.Current;
            LastExceptionMessage = null;
            try
            {
                if (!await billing.ConnectAsync())
                    return PurchaseResult.NotPurchased;
                var item = await billing.PurchaseAsync(_kProId, ItemType.InAppPurchase);
                
                // A null item means no purchase came back and counts as not purchased.
                if (item == null)
                    return PurchaseResult.NotPurchased;
                else if (item.State == PurchaseState.Purchased)
                {
                    // An Android purchase that is already acknowledged counts at once; otherwise
                    // FinalizePurchaseAsync is called on its transaction and the boolean of its
                    // first result decides the outcome.
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        if (item.IsAcknowledged != null && item.IsAcknowledged.Value)
                            return PurchaseResult.Purchased;
                        else
                        {
                            var finalized = await billing.FinalizePurchaseAsync(new[] { item.TransactionIdentifier });
                            return finalized.FirstOrDefault().Item2 ? PurchaseResult.Purchased : PurchaseResult.NotPurchased;
                        }
                    }
                    else
                        return PurchaseResult.Purchased;
                }
                else if (item.State == PurchaseState.PaymentPending)
                    return PurchaseResult.Pending;
            }
            catch (InAppBillingPurchaseException ex)
            {
                OnPurchaseException(ex);
            }
            catch (System.Exception ex)
            {
                Dlog.Error("Issue connecting: " + ex);
                LastExceptionMessage = ex.Message;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            // Reached after an exception or when the purchase state is neither Purchased nor
            // PaymentPending.
            return PurchaseResult.NotPurchased;
        }

        /// <summary>
        /// Like PurchaseItemAsync, but it also accepts Restored and maps every other state to
        /// NotPurchased explicitly.
        /// </summary>
        public async Task<PurchaseResult> WasItemPurchasedAsync()
        {
            var billing = CrossInAppBilling.Current;
            LastExceptionMessage = null;
            try
            {
                if (!await billing.ConnectAsync())
                    return PurchaseResult.NotPurchased;
                // The null-conditional turns a null purchase list into a null item, handled below
                // as not purchased.
                var item = (await billing.GetPurchasesAsync(ItemType.InAppPurchase))?.FirstOrDefault(p => p.ProductId == _kProId);
                
                if (item == null)
                    return PurchaseResult.NotPurchased;
                else if (item.State == PurchaseState.Purchased || item.State == PurchaseState.Restored)
                {
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        if (item.IsAcknowledged != null && item.IsAcknowledged.Value)
                            return PurchaseResult.Purchased;
                        else
                        {
                            var finalized = await billing.FinalizePurchaseAsync(new[] { item.TransactionIdentifier });
                            return finalized.FirstOrDefault().Item2 ? PurchaseResult.Purchased : PurchaseResult.NotPurchased;
                        }
                    }
                    else
                        return PurchaseResult.Purchased;
                }
                else if (item.State == PurchaseState.PaymentPending)
                    return PurchaseResult.Pending;
                else
                    return PurchaseResult.NotPurchased;
            }
            catch (InAppBillingPurchaseException ex)
            {
                OnPurchaseException(ex);
            }
            catch (System.Exception ex)
            {
                Dlog.Error("Issue connecting: " + ex);
                LastExceptionMessage = ex.Message;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            // Reached only after an exception, since every state returns inside the try block.
            return PurchaseResult.NotPurchased;
        }

        /// <summary>
        /// Maps a billing error code to a user-facing message, stores it in LastExceptionMessage
        /// and logs it as a warning. InvalidProduct and ItemUnavailable share one text, and
        /// unlisted codes get a generic one.
        /// </summary>
        private void OnPurchaseException(InAppBillingPurchaseException ex)
        {
            switch (ex.PurchaseError)
            {
                case PurchaseError.AppStoreUnavailable:
                    LastExceptionMessage = "Currently the store seems to be unavailble, please try again later.";
                    break;
                case PurchaseError.BillingUnavailable:
                    LastExceptionMessage = "Billing seems to be unavailable, please try again later.";
                    break;
                case PurchaseError.InvalidProduct:
                case PurchaseError.ItemUnavailable:
                    LastExceptionMessage = "Product is unavailable.";
                    break;
                case PurchaseError.PaymentInvalid:
                    LastExceptionMessage = "Payment seems to be invalid, please try again.";
                    break;
                case PurchaseError.PaymentNotAllowed:
                    LastExceptionMessage = "Payment does not seem to be enabled/allowed, please try again.";
                    break;
                case PurchaseError.ProductRequestFailed:
                    LastExceptionMessage = "Product request failed, please try again.";
                    break;
                case PurchaseError.RestoreFailed:
                    LastExceptionMessage = "Product restore failed, please try again.";
                    break;
                case PurchaseError.ServiceUnavailable:
                    LastExceptionMessage = "Network is unavailable, please try again later.";
                    break;
                case PurchaseError.UserCancelled:
                    LastExceptionMessage = "Purchase was cancelled.";
                    break;
                default:
                    LastExceptionMessage = "Unknown error, sorry.";
                    break;
            }
            Dlog.Warning(LastExceptionMessage);
        }
    }
}
