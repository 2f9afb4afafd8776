// Stand-in for Plugin.InAppBilling: the store, answering unpaid. It connects, holds no purchases,
// a purchase ends unpaid, and product info comes from its own small catalogue. Only a test's own
// call (Tienda) adds a purchase or changes how the store answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Unknown, Purchased, Canceled, Refunded, Purchasing, Failed, Restored, Deferred, FreeTrial, PaymentPending }

    public enum PurchaseError { BillingUnavailable, UserCancelled, PaymentNotAllowed, ItemUnavailable, GeneralError }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message) => PurchaseError = error;

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new Tienda();
    }

    internal class Tienda : IInAppBilling
    {
        private static readonly Dictionary<string, string> Catalogo = new Dictionary<string, string>
        {
            ["devsupport"] = "$990",
        };

        /// <summary>A test's own settings: whether the store connects, what it holds, how the next purchase ends.</summary>
        internal static bool Conecta = true;
        internal static readonly List<InAppBillingPurchase> Compras = new List<InAppBillingPurchase>();
        internal static PurchaseState? ProximaCompra;
        internal static readonly List<string> Acusadas = new List<string>();

        /// <summary>
        /// Answers with the test's Conecta flag instead of reaching a store.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(Conecta);

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>
        /// Every held purchase comes back whatever itemType says, where the real plugin asks the
        /// store for that type only.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(Compras.ToList());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
        {
            // Ids outside Catalogo fail as unavailable, and with no ProximaCompra set the purchase
            // throws as cancelled; the real plugin opens the store's own purchase flow, and
            // itemType is ignored here.
            if (!Catalogo.ContainsKey(productId))
                throw new InAppBillingPurchaseException(PurchaseError.ItemUnavailable, $"El producto {productId} no está en la tienda.");
            if (ProximaCompra == null)
                throw new InAppBillingPurchaseException(PurchaseError.UserCancelled, "La compra no se completó: no se realizó el pago.");
            var compra = new InAppBillingPurchase { Id = Guid.NewGuid().ToString(), ProductId = productId, State = ProximaCompra.Value, PurchaseToken = Guid.NewGuid().ToString() };
            Compras.Add(compra);
            return Task.FromResult(compra);
        }

        /// <summary>
        /// Prices come from Catalogo, with unknown ids dropped, instead of from the store.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(productIds.Where(Catalogo.ContainsKey).Select(id => new InAppBillingProduct { ProductId = id, LocalizedPrice = Catalogo[id] }));

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            var existe = Compras.Any(c => c.PurchaseToken == purchaseToken);
            if (existe) Acusadas.Add(purchaseToken);
            return Task.FromResult(existe);
        }
    }
}
