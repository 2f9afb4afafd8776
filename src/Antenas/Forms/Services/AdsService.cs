/*
 * Tracks whether ads should be shown, keeping a bindable AdsVisible flag in step with the in-app
 * billing helper and a stored preference. The flag starts from the saved value, the purchase
 * callback can clear it, and CheckAdsVisible connects to billing, recomputes the flag from the
 * RemoveAds purchase state and saves it.
 */
using Antenas.Forms.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Prism.Mvvm;

namespace Antenas.Forms.Services
{
    public class AdsService : BindableBase, IAdsService, IPurchaseListener
    {
        private readonly IInAppBillingHelper _inAppBillingHelper;


        private bool _adsVisible;
        public bool AdsVisible
        {
            get => _adsVisible;
            set => SetProperty(ref _adsVisible, value);
        }

        public AdsService(IInAppBillingHelper inAppBillingHelper)
        {
            // Loads the saved flag, defaulting to visible when nothing is stored yet; this call
            // does not use the billing helper.
            LeerAdsVisible();
            _inAppBillingHelper = inAppBillingHelper;
        }

        public async Task<bool> Comprar(PurchaseType p)
        {
            return await _inAppBillingHelper.Comprar(p);
        }

        public void ItemPurchased(PurchaseType p)
        {
            switch (p)
            {
                case PurchaseType.RemoveAds:
                    AdsVisible = false;
                    break;
            }
        }

        private bool _checkingAds;
        /// <summary>
        /// Returns true only when billing was reached and the flag recomputed; returns false if a
        /// check is already running or Connect throws, and AdsVisible is then left unchanged.
        /// </summary>
        public async Task<bool> CheckAdsVisible()
        {
            if (_checkingAds)
            {
                return false;
            }
            _checkingAds = true;
            try
            {
                await _inAppBillingHelper.Connect(this);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                _checkingAds = false;
            }

            var removeAdsPurchased = _inAppBillingHelper.EstaComprado(PurchaseType.RemoveAds);

            AdsVisible = !removeAdsPurchased;

            GuardarAdsVisible();

            return true;
        }


        public void LeerAdsVisible()
        {
            AdsVisible = Preferences.Get("AdsVisible", true);
        }

        public void GuardarAdsVisible()
        {
            Preferences.Set("AdsVisible", AdsVisible);
        }
    }
}
