// Stands in for Unity IAP's AppleAppStore: the store's name.
namespace UnityEngine.Purchasing
{
    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
