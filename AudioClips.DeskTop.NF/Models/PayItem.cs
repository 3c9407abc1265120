using System;
using AppStore;

namespace AudioClips.Desktop.Models
{
    /// <summary>
    /// A VIP product of the app store, sorted by price.
    /// </summary>
    public class PayItem : IComparable<PayItem>
    {
        public StoreProduct Product { get; set; }

        /// <summary>
        /// Key of a language string shown as the item's tag, such as the popular mark.
        /// </summary>
        public string TagKey { get; set; }

        public int CompareTo(PayItem other) => Product.Price.CompareTo(other?.Product.Price ?? 0);
    }
}
