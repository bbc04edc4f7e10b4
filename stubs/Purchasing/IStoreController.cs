// Stands in for Unity IAP's IStoreController: the products and buying one.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }
}
