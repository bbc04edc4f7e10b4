// Stands in for Unity IAP's store controller: a purchase fails unpaid unless a test allowed it.
namespace UnityEngine.Purchasing
{
    internal class StoreController : IStoreController
    {
        private IStoreListener _listener;

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            // An unknown id gives a null product here, where the real store fails the purchase
            // with ProductUnavailable.
            Product product = products.WithID(productId);
            if (StandardPurchasingModule.nextPurchasePaid)
            {
                StandardPurchasingModule.nextPurchasePaid = false;
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
