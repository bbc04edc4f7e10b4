// Stands in for Unity IAP's IExtensionProvider: a store's extra features.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }
}
