using Antenas.Forms.Droid.Services;
using Antenas.Forms.Interfaces;
using Prism;
using Prism.Ioc;

namespace Antenas.Forms.Droid
{
    /// <summary>
    /// Registers the Android implementations of the app's native services.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<INativeInAppBilling, GoogleInAppBilling>();
            containerRegistry.RegisterSingleton<INativeReviewService, AndroidReviewService>();
        }
    }
}
