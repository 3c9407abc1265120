namespace EasyPay.Model
{
    /// <summary>
    /// A VIP plan as the account service sells it.
    /// </summary>
    public class PrivilegeItem
    {
        public string Price { get; set; }

        public string Title { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Months of VIP: 1, 3, 12; 7 is a week and 13 is for ever.
        /// </summary>
        public int? VIPType { get; set; }

        public string Unit { get; set; }
    }
}
