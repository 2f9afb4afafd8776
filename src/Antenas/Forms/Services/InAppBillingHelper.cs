/*
 * Wraps a native store billing service to sell and check one subscription, reporting ownership
 * through a single in-memory flag and an optional purchase listener. Connect registers the
 * listener and checks existing purchases, Comprar starts a purchase, and ObtenerValorSuscripcion
 * reads the localized price. Each of these opens the store connection itself and closes it in a
 * finally block, so callers need not pair connect and disconnect. Comprar saves a purchase token
 * to Preferences, and a later Connect acknowledges it and then clears both preference keys.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using Antenas.Forms.Resources;
using Prism.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Antenas.Forms.Services
{
    public class InAppBillingHelper : IInAppBillingHelper
    {
        /// <summary>
        /// Product id chosen per platform in the constructor; when it is empty, Connect skips the
        /// durable-product check entirely.
        /// </summary>
        private readonly string RemoveAdsId;
        private readonly string DevSupportId;

        const TipoBilling purchaseTypeRemoveAds = TipoBilling.Durable;
        private const TipoBilling purchaseTypeDevSupport = TipoBilling.Suscripcion;

        const string payload = "devId";

        /// <summary>
        /// Receives ItemPurchased callbacks; it is set by Connect and cleared by Disconnect, and
        /// every call on it is null-conditional, so having no listener is tolerated.
        /// </summary>
        private IPurchaseListener _listener;
        /// <summary>
        /// Ownership flag read by EstaComprado for any product; it lives only in memory, so it
        /// starts false each run until Connect or Comprar sets it.
        /// </summary>
        private bool _estaComprado;
        private readonly INativeInAppBilling _inAppBilling;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Preference keys written by Comprar and read, then cleared after a successful
        /// acknowledgement, by Connect.
        /// </summary>
        public const String IABPendingToken = "IABPendingToken";
        public const String IABAcknowledged = "IABAcknowledged";

        public InAppBillingHelper(INativeInAppBilling inAppBilling, IPageDialogService pageDialogService)
        {
            _inAppBilling = inAppBilling;
            _pageDialogService = pageDialogService;

            // Product ids depend on the running platform; any platform other than UWP or iOS takes
            // the last branch.
            if (DeviceInfo.Platform == DevicePlatform.UWP)
            {
                RemoveAdsId = string.Empty;
                DevSupportId = "9PB59J029H0P";
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                RemoveAdsId = string.Empty;
                DevSupportId = "devsupport_antenas";
            }
            else
            {
                RemoveAdsId = string.Empty;
                DevSupportId = "devsupport";
            }

        }

        public async Task<bool> Connect(IPurchaseListener pl)
        {
            // Stored before any store call so that owned purchases found below can be reported to
            // this listener.
            _listener = pl;

            // The durable check runs in its own connect/disconnect pair; an owned matching
            // purchase ends Connect with true before the subscription is queried.
            if (!string.IsNullOrEmpty(RemoveAdsId))
            {
                try
                {
                    var connected = await _inAppBilling.ConnectAsync(purchaseTypeRemoveAds);
                    if (!connected)
                    {
                        return false;
                    }

                    var purchases = await _inAppBilling.GetPurchasesAsync(purchaseTypeRemoveAds);

                    if (purchases?.Any(p => p.Sku == RemoveAdsId && p.Estado == TipoEstado.Comprado) == true)
                    {
                        _listener?.ItemPurchased(PurchaseType.RemoveAds);
                        _estaComprado = true;
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    await _inAppBilling.DisconnectAsync();
                }
            }

            try
            {
                // Second connection, for the subscription type; a false result returns false, and
                // the finally block still disconnects.
                var connectedDS = await _inAppBilling.ConnectAsync(purchaseTypeDevSupport);
                if (!connectedDS)
                {
                    return false;
                }

                var purchasesDS = await _inAppBilling.GetPurchasesAsync(purchaseTypeDevSupport);

                // The defaults, an empty token and false, mean no purchase is waiting to be
                // acknowledged.
                var tokenPendiente = Preferences.Get(IABPendingToken, String.Empty);
                var marcadoCompleta = Preferences.Get(IABAcknowledged, false);

                // Only an owned purchase of DevSupportId counts; a null list or a pending purchase
                // skips this block.
                if (purchasesDS?.Any(p => p.Sku == DevSupportId && p.Estado == TipoEstado.Comprado) == true)
                {
                    //PAGADO PERO TODAVIA NO HAS ACUNOWLEDGED
                    if (!string.IsNullOrEmpty(tokenPendiente) && marcadoCompleta == false)
                    {
                        // Example: Comprar saved token T with IABAcknowledged false, so this call
                        // acknowledges T. Both keys are cleared only on success, so a failure
                        // leaves T stored and the next Connect retries it.
                        var completed = await _inAppBilling.AcknowledgePurchaseAsync(tokenPendiente);

                        if (!completed)
                        {
                            Analytics.TrackEvent("AcknowledgePurchaseFailure");
                            _estaComprado = false;
                            return false;
                        }

                        Analytics.TrackEvent("AcknowledgePurchaseSuccess");

                        _listener?.ItemPurchased(PurchaseType.RemoveAds);
                        _estaComprado = true;

                        Preferences.Clear(IABPendingToken);
                        Preferences.Clear(IABAcknowledged);
                    }

                    // Covers an owned subscription with no pending token; the flag check avoids a
                    // second callback when the acknowledgement branch already sent one.
                    if (!_estaComprado)
                    {
                        _listener?.ItemPurchased(PurchaseType.RemoveAds);
                        _estaComprado = true;
                    }

                    return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                await _inAppBilling.DisconnectAsync();
            }
            return true;
        }

        /// <summary>
        /// The parameter is not read; the same shared flag answers for every PurchaseType.
        /// </summary>
        public bool EstaComprado(PurchaseType p)
        {
            return _estaComprado;
        }

        /// <summary>
        /// Always buys DevSupportId as a subscription, whatever p is, and returns true only when
        /// the store reports the purchase as completed.
        /// </summary>
        public async Task<bool> Comprar(PurchaseType p)
        {
            try
            {
                var connected = await _inAppBilling.ConnectAsync(purchaseTypeDevSupport);
                if (!connected)
                {
                    // The user is told the store is unavailable; the finally block still calls
                    // DisconnectAsync.
                    await _pageDialogService.DisplayAlertAsync(AppResources.TitleError, AppResources.StoreNotAvailable, "Ok");
                    return false;
                }

                var purchase = await _inAppBilling.PurchaseAsync(DevSupportId, purchaseTypeDevSupport, payload);

                if (purchase != null)
                {
                    switch (purchase.Estado)
                    {
                        case TipoEstado.Pendiente:
                            {
                                Analytics.TrackEvent("PurchasePending");

                                // The token is saved so that a later Connect can acknowledge it
                                // once the purchase is reported as owned.
                                Preferences.Set(IABPendingToken, purchase.Token);
                                Preferences.Set(IABAcknowledged, false);

                                await _pageDialogService.DisplayAlertAsync(AppResources.TitleMessage, AppResources.PendingPurchase, "Ok");

                                _estaComprado = false;
                                return false;
                            }
                        case TipoEstado.Comprado:
                            {
                                Analytics.TrackEvent("PurchaseCompleted");

                                // A completed purchase is also saved as unacknowledged; the
                                // acknowledgement is left to the next Connect rather than done
                                // here.
                                Preferences.Set(IABPendingToken, purchase.Token);
                                Preferences.Set(IABAcknowledged, false);

                                _listener?.ItemPurchased(PurchaseType.RemoveAds);
                                _estaComprado = true;
                                return true;
                            }
                        // Any other state counts as not owned and shows no message.
                        default:
                            {
                                _estaComprado = false;
                                return false;
                            }
                    }

                }
                else
                {
                    return false;
                }

            }
            catch (NativeInAppBillingException purchaseEx)
            {
                // A blank message ends the call with false and no logging or alert; otherwise the
                // error is logged and its message is shown to the user.
                var message = purchaseEx.Message;
                if (string.IsNullOrWhiteSpace(message))
                {
                    return false;
                }

                Crashes.TrackError(purchaseEx);

                await _pageDialogService.DisplayAlertAsync(AppResources.TitleMessage, message ?? string.Empty, "Ok");
            }
            catch (Exception exc)
            {
                // Other exceptions are only logged, and the method then falls through to return
                // false.
                Crashes.TrackError(exc);
            }
            finally
            {
                await _inAppBilling.DisconnectAsync();
            }
            return false;
        }

        /// <summary>
        /// Only detaches the listener; each billing method already closes the store connection in
        /// its own finally block.
        /// </summary>
        public void Disconnect()
        {
            _listener = null;
        }

        /// <summary>
        /// Returns the subscription's localized price text, or an empty string when the store is
        /// unreachable, has no product info, or throws.
        /// </summary>
        public async Task<string> ObtenerValorSuscripcion()
        {
            string valor = string.Empty;

            try
            {
                var connected = await _inAppBilling.ConnectAsync(purchaseTypeDevSupport);
                if (!connected)
                {
                    return string.Empty;
                }

                var info = await _inAppBilling.GetProductInfoAsync(purchaseTypeDevSupport, DevSupportId);
                if (info != null)
                {
                    valor = info.PrecioLocalizado ?? "";
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                await _inAppBilling.DisconnectAsync();
            }

            return valor;
        }
    }
}
