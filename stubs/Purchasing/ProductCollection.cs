// Stands in for Unity IAP's ProductCollection: the store's products by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        // Null for an id the store wasn't set up with.
        public Product WithID(string id)
        {
            return _products.Find(product => product.definition.id == id);
        }
    }
}
