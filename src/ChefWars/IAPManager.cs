/*
 * Registers five consumable gem products with Unity IAP on Start and relays purchase results to
 * callbacks supplied by the caller. Start calls UnityPurchasing.Initialize, and purchases only
 * work after the store calls OnInitialized and sets the controller; before that, PurchaseProduct
 * fails at once. PurchaseProduct stores one pair of callbacks in fields, so only the most recent
 * request is answered. ProcessPurchase or OnPurchaseFailed invokes the matching callback once and
 * then clears it.
 */
namespace ChefWars
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.Purchasing;
    using Wellador;
    using UnityEngine.Networking;
    using System;

    /// <summary>
    /// Interface Manager of Unity IAP
    /// We can buy products conditionally here
    /// with IAPManager.PurchaseProduct()
    /// and use callbacks on successful and
    /// failed purchases passed to it
    /// </summary>
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Null until OnInitialized runs; PurchaseProduct uses it as the readiness check.
        /// </summary>
        private IStoreController controller;
        private IExtensionProvider extensions;

        /// <summary>
        /// Hold the callbacks for the purchase in progress; a second PurchaseProduct call replaces
        /// them.
        /// </summary>
        public UnityAction<string, Product> onPurchaseSuccessful;
        public UnityAction<string> onPurchaseFailed;

        // purchase gems IAP
        public void PurchaseProduct(VirtualGood virtualGoodId, 
            UnityAction<string, Product> onPurchaseSuccessful, UnityAction<string> onPurchaseFailed)
        {
            if (this.controller == null)
            {
                var errorStr = "IAP Manager not initialized.";
                DebugOverlay.Log(errorStr);
                onPurchaseFailed(errorStr);
                return;
            }

            this.onPurchaseSuccessful = onPurchaseSuccessful;
            this.onPurchaseFailed = onPurchaseFailed;

            // The enum name is lowercased to form the store product ID, so a VirtualGood member
            // must lowercase to one of the IDs registered in Start, such as gems_10.
            string productID = virtualGoodId.ToString().ToLower();

            DebugOverlay.Log("Attempting to purchase " + productID );

            this.controller.InitiatePurchase(productID);
        }

        public Product GetProduct(VirtualGood virtualGoodId)
        {
            // Needs OnInitialized to have run, since controller is only set there.
            ProductCollection products = this.controller.products;
            string productID = virtualGoodId.ToString().ToLower();
            return products.WithID(productID);
        }

        // instantiate controller
        void Start()
        {
            // Each product gets one shared ID plus a per-store ID map, so a purchase requested by
            // the shared ID is routed to the matching Google Play or App Store product.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // add products
            // gems IAP
            builder.AddProduct("gems_10", ProductType.Consumable,
                new IDs
                {
                    { "gems_10", GooglePlay.Name},
                    { "com.vellefen.chefwarsjourneys.gems_10", AppleAppStore.Name}
                });

            builder.AddProduct("gems_50", ProductType.Consumable,
                new IDs
                {
                    { "gems_50", GooglePlay.Name},
                    { "com.vellefen.chefwarsjourneys.gems_50", AppleAppStore.Name}
                });

            builder.AddProduct("gems_100", ProductType.Consumable,
                new IDs
                {
                    { "gems_100", GooglePlay.Name},
                    { "com.vellefen.chefwarsjourneys.gems_100", AppleAppStore.Name}
                });

            builder.AddProduct("gems_500", ProductType.Consumable,
                new IDs
                {
                    { "gems_500", GooglePlay.Name},
                    { "com.vellefen.chefwarsjourneys.gems_500", AppleAppStore.Name}
                });

            builder.AddProduct("gems_999", ProductType.Consumable,
                new IDs
                {
                    { "gems_999", GooglePlay.Name},
                    { "com.vellefen.chefwarsjourneys.gems_999", AppleAppStore.Name}
                });

            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;

            // apple transactions recovery
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
            {
                // The restore result is only logged here; no purchase callback is invoked from it.
                if (result)
                    DebugOverlay.Log("Transactions restoration successful.");
                else
                    DebugOverlay.Log("Transactions restoration failed.");
            });

            DebugOverlay.Log("IAP Manager initialized.");
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DebugOverlay.Log("IAP Manager failed to initialize! " + error.ToString());
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string id = e.purchasedProduct.definition.id;
            DebugOverlay.Log("Purchase of " + id + " successful!");
            
            // Clearing after the call makes each success callback fire at most once. A purchase
            // arriving with no pending callback is still logged and returned as Complete, which
            // tells Unity IAP the transaction has been handled.
            if (this.onPurchaseSuccessful != null)
            {
                this.onPurchaseSuccessful(id, e.purchasedProduct);
                this.onPurchaseSuccessful = null;
            }
            
            // if purchase is successful
            return PurchaseProcessingResult.Complete;
        }

        // IAP Failed (optional)
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            string failedPurchaseProductID = i.definition.id;
            DebugOverlay.Log("Purchase of " + failedPurchaseProductID + " failed! Reason: " + p);
            
            if (this.onPurchaseFailed != null)
            {
                // The failure reason is passed as its enum name, and the callback is then cleared
                // so it fires at most once.
                this.onPurchaseFailed(p.ToString());
                this.onPurchaseFailed = null;
            }
        }
    }
}
