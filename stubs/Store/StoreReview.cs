// Stand-in for Plugin.StoreReview: shows on the host that the store's review sheet opened.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new HojaResena();

        private class HojaResena : IStoreReview
        {
            public Task RequestReview(bool testMode)
            {
                Console.WriteLine("device: review sheet opened" + (testMode ? " (test mode)" : string.Empty));
                return Task.CompletedTask;
            }
        }
    }
}
