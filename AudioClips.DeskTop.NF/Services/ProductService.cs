using System.Linq;
using AppStore;
using AudioClips.Desktop.Models;
using AudioClips.Desktop.Views.Windows;

namespace AudioClips.Desktop.Services
{
    /// <summary>
    /// Asks the app store for the VIP products and hands them to the VIP window.
    /// </summary>
    public class ProductService
    {
        public ProductService()
        {
            LoadProductsAsync();
        }

        private async void LoadProductsAsync()
        {
            var products = await StoreContext.Default.GetProductsAsync();
            VIPWindow.ProductLoadedEventHandler?.Invoke(this, products.Select(product => new PayItem { Product = product }).ToList());
        }
    }
}
