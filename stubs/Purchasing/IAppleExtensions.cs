// Stands in for Unity IAP's IAppleExtensions: restoring earlier purchases.
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
