// Stands in for Unity IAP's IDs: a product's id in each store, filled as { id, store }.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class IDs : Dictionary<string, string>
    {
        public new void Add(string id, string store)
        {
            this[store] = id;
        }
    }
}
