using Antenas.Forms.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    /// <summary>
    /// This picks which kind of store product to work with, subscription or one-time durable.
    /// </summary>
    public enum TipoBilling
    {
        Suscripcion,
        Durable
    }

    /// <summary>
    /// Ninguno has value 0, so a new Compra starts as Ninguno until Estado is set.
    /// </summary>
    public enum TipoEstado
    {
        Ninguno,
        Pendiente,
        Cancelado,
        Comprado
    }

    public interface INativeInAppBilling
    {
        /// <summary>
        /// Starts the native billing process.
        /// </summary>
        /// <param name="tipo">Purchase Type.</param>
        /// <returns>Billing connection status.</returns>
        Task<bool> ConnectAsync(TipoBilling tipo);

        /// <summary>
        /// Gets the purchases for the tipo in the app.
        /// </summary>
        /// <param name="tipo">Purchase Type.</param>
        /// <returns>The purchased products.</returns>        
        Task<List<Producto>> GetPurchasesAsync(TipoBilling tipo);

        /// <summary>
        /// Used for buying a product.
        /// </summary>
        /// <param name="productId">The product id or sku.</param>
        /// <param name="tipo">Purchase Type.</param>
        /// <param name="payload">The payload, set for iOS devices so receipt can be verified. Android devices will be null. The value must be a guid.</param>
        /// <returns>The resulting purchase.</returns>
        Task<Compra> PurchaseAsync(string productId, TipoBilling tipo, string payload);

        /// <summary>
        /// Acknowledges a purchase with the purchase token
        /// </summary>
        /// <param name="token">The purchase token</param>
        /// <returns>Acknowledge Status</returns>
        Task<bool> AcknowledgePurchaseAsync(string token);

        /// <summary>
        /// Disconnects from the iOS or Android app store.
        /// </summary>
        Task DisconnectAsync();

        /// <summary>
        /// Gets the product info for a purchase type.
        /// </summary>
        /// <param name="tipo">Purchase Type.</param>
        /// <param name="productId">The product id or sku.</param>
        /// <returns>The product info.</returns>
        Task<Producto> GetProductInfoAsync(TipoBilling tipo, string productId);
    }
}
