/*
 * Contract for showing ads and buying their removal; RemoveAds is the only purchase type.
 */
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public enum PurchaseType
    {
        RemoveAds,
    }

    public interface IAdsService
    {
        bool AdsVisible { get; }
        Task<bool> CheckAdsVisible();
        Task<bool> Comprar(PurchaseType p);
    }
}
