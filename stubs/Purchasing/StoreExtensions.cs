// Stands in for Unity IAP's store extensions: restoring finds nothing to restore.
using System;

namespace UnityEngine.Purchasing
{
    internal class StoreExtensions : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }
}
