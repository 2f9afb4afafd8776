using System.Threading.Tasks;
using Antenas.Forms.Interfaces;
using Plugin.StoreReview;

namespace Antenas.Forms.Droid.Services
{
    /// <summary>
    /// Opens the store's review sheet through Plugin.StoreReview.
    /// </summary>
    public class AndroidReviewService : INativeReviewService
    {
        public Task RequestReview(bool testMode) => CrossStoreReview.Current.RequestReview(testMode);
    }
}
