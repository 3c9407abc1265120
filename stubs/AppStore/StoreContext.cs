// Stand-in for the app store that sells the VIP plans: it has no products, and every purchase
// request answers not purchased.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppStore
{
    public class StoreContext
    {
        public static StoreContext Default { get; } = new StoreContext();

        public Task<List<StoreProduct>> GetProductsAsync() => Task.FromResult(new List<StoreProduct>());
    }

    public class StoreProduct
    {
        public string Title { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// Answers whether the product was bought.
        /// </summary>
        public Task<bool> RequestPurchaseAsync() => Task.FromResult(false);
    }
}
