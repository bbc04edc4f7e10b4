// Stands in for Unity IAP's InitializationFailureReason (setting up never fails here).
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }
}
