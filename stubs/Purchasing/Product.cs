// Stands in for Unity IAP's Product.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition(id);
        }

        public ProductDefinition definition { get; private set; }
    }
}
