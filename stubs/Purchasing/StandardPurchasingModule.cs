// Stands in for Unity IAP's StandardPurchasingModule: the store, where no purchase is paid.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        internal static bool nextPurchasePaid;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        // For tests only (the game and the host never call it): the next purchase is paid.
        public static void AllowNextPurchaseForTest()
        {
            nextPurchasePaid = true;
        }
    }
}
