// Stand-in for Plugin.StoreReview: there is no store on this device, so nothing opens; each call says so.
using System;
using System.Threading.Tasks;
using Plugin.StoreReview.Abstractions;

namespace Plugin.StoreReview.Abstractions
{
    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);
        Task<ReviewStatus> RequestReview(bool testMode);
    }

    public enum ReviewStatus
    {
        Error = 2
    }
}

namespace Plugin.StoreReview
{
    public class StoreReviewImplementation : IStoreReview
    {
        public void OpenStoreReviewPage(string appId) => Console.WriteLine($"[store] no store on this device: review page for {appId} not opened");

        /// <summary>
        /// testMode is ignored and Error is always returned, whereas the plugin asks the store for
        /// a review prompt.
        /// </summary>
        public Task<ReviewStatus> RequestReview(bool testMode)
        {
            Console.WriteLine("[store] no store on this device: review not requested");
            return Task.FromResult(ReviewStatus.Error);
        }
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }
}
