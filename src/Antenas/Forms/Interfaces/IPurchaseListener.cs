/*
 * Callback contract that receives the PurchaseType of an item bought.
 */
namespace Antenas.Forms.Interfaces
{
    public interface IPurchaseListener
    {
        void ItemPurchased(PurchaseType p);
    }
}
