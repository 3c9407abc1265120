using GalaSoft.MvvmLight;

namespace EasyPay.Model
{
    /// <summary>
    /// A plan as the store dialog shows it.
    /// </summary>
    public class PurchaseItem : ObservableObject
    {
        public string Price { get; set; }

        public string Name { get; set; }

        public string StoreID { get; set; }

        public int? VIPType { get; set; }

        public bool IsRecommand { get; set; }

        private string displayPrice;
        /// <summary>
        /// Shows Price until it is set.
        /// </summary>
        public string DisplayPrice
        {
            get { return displayPrice ?? Price; }
            set { Set(ref displayPrice, value); }
        }
    }

    /// <summary>
    /// The answer to a purchase.
    /// </summary>
    public class PurchaseResult
    {
        public bool IsSuccess { get; set; }
    }

    /// <summary>
    /// The signed-in user.
    /// </summary>
    public class User
    {
        public string Name { get; set; }

        public bool IsVIP { get; set; }
    }
}
