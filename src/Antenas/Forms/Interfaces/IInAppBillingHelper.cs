/*
 * Contract for buying and checking PurchaseType items, with Connect receiving an
 * IPurchaseListener.
 */
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public interface IInAppBillingHelper
    {
        Task<bool> Connect(IPurchaseListener pl);
        bool EstaComprado(PurchaseType p);
        Task<bool> Comprar(PurchaseType p);
        Task<string> ObtenerValorSuscripcion();
    }
}
