/*
 * Adapts the Plugin.InAppBilling client to the app's INativeInAppBilling interface for Android.
 * Each method calls the shared CrossInAppBilling.Current instance and maps its results into the
 * app's Producto and Compra models. The app's billing types become plugin item types, and plugin
 * purchase states become app states. The outcome of the latest acknowledgement is kept in
 * Preferences under "IABAcknowledged".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Antenas.Forms.Models;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using InAppB = Antenas.Forms.Interfaces;
using GoogleB = Plugin.InAppBilling;

namespace Antenas.Forms.Droid.Services
{
    public class GoogleInAppBilling : InAppB.INativeInAppBilling
    {
        /// <summary>
        /// Keeps the linker from stripping this empty constructor, so the class can still be built
        /// when no code calls it directly.
        /// </summary>
        [Preserve]
        public GoogleInAppBilling() { }

        /// <summary>
        /// Any billing type other than Durable or Suscripcion throws, so adding a value to
        /// TipoBilling requires a case here.
        /// </summary>
        private GoogleB.ItemType GetIABType(InAppB.TipoBilling tipo) => tipo switch {
            InAppB.TipoBilling.Durable => ItemType.InAppPurchase,
            InAppB.TipoBilling.Suscripcion => ItemType.Subscription,
            _ => throw new ArgumentOutOfRangeException(),
        };

        /// <summary>
        /// Restored purchases count as Comprado, and any state not listed here becomes Ninguno
        /// instead of throwing.
        /// </summary>
        private InAppB.TipoEstado GetIABState(GoogleB.PurchaseState tipo) => tipo switch {
            GoogleB.PurchaseState.PaymentPending => InAppB.TipoEstado.Pendiente,
            GoogleB.PurchaseState.Canceled => InAppB.TipoEstado.Cancelado,
            GoogleB.PurchaseState.Purchased => InAppB.TipoEstado.Comprado,
            GoogleB.PurchaseState.Restored => InAppB.TipoEstado.Comprado,
            _ => InAppB.TipoEstado.Ninguno,
        };

        /// <summary>
        /// The billing type is ignored, so one connection serves both durable items and
        /// subscriptions.
        /// </summary>
        public Task<bool> ConnectAsync(InAppB.TipoBilling tipo) =>
            GoogleB.CrossInAppBilling.Current.ConnectAsync(true);

        public async Task<List<Producto>> GetPurchasesAsync(InAppB.TipoBilling tipo)
        {
            var li = await GoogleB.CrossInAppBilling.Current.GetPurchasesAsync(GetIABType(tipo));

            // Only Sku and Estado are filled; for example a Restored purchase yields Estado
            // Comprado.
            return li.Select(p => new Producto {
                    Sku = p.ProductId,
                    Estado = GetIABState(p.State)
                }).ToList();
        }

        public async Task<Compra> PurchaseAsync(string productId, InAppB.TipoBilling tipo, string payload)
        {
            InAppBillingPurchase purchase;

            try {
                // Any plugin failure is rethrown as NativeInAppBillingException carrying only the
                // message, so callers handle one exception type.
                purchase = await GoogleB.CrossInAppBilling.Current.PurchaseAsync(productId, GetIABType(tipo), null, null);
            }
            catch (Exception ex) {
                throw new NativeInAppBillingException(ex.Message);
            }


            // A null purchase from the plugin becomes a null Compra rather than an exception.
            return (purchase != null) ?
                new Compra {
                    Estado = GetIABState(purchase.State),
                    Token = purchase.PurchaseToken
                } :
                null;
        }

        public Task DisconnectAsync() => GoogleB.CrossInAppBilling.Current.DisconnectAsync();

        public async Task<Producto> GetProductInfoAsync(InAppB.TipoBilling tipo, string productId)
        {
            var li = await GoogleB.CrossInAppBilling.Current.GetProductInfoAsync(GetIABType(tipo),
                new[] { productId });
            // Only one id is requested, so the first entry is the match; a null or empty result
            // returns null.
            var p = li?.FirstOrDefault();

            return (p != null) ?
                new Producto {
                    Sku = p.ProductId,
                    PrecioLocalizado = p.LocalizedPrice
                } :
                null;
        }

        public async Task<bool> AcknowledgePurchaseAsync(string token)
        {
            try {
                // Never throws: success or failure is returned and also stored in Preferences.
                var ok = await GoogleB.CrossInAppBilling.Current.AcknowledgePurchaseAsync(token);
                Preferences.Set("IABAcknowledged", ok);
                return ok;
            }
            catch (Exception ex) {
                // Errors are reported to App Center and recorded as not acknowledged.
                Crashes.TrackError(ex);
                Preferences.Set("IABAcknowledged", false);
                return false;
            }
        }
    }
}
