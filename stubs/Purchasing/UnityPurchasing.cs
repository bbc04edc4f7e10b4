// Stands in for Unity IAP's UnityPurchasing: setting up succeeds at once with the builder's products.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, new ProductCollection(builder.products));
            listener.OnInitialized(controller, new StoreExtensions());
        }
    }
}
