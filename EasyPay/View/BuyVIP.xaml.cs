using EasyPay.ViewModel;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// The store dialog: the VIP plans and the buy button.
    /// </summary>
    public partial class BuyVIP : UserControl
    {
        public BuyVIP()
        {
            InitializeComponent();
            var viewModel = new BuyVIPViewModel();
            this.DataContext = viewModel;
            Loaded += (sender, e) => viewModel.LoadCommand.Execute(null);
            Unloaded += (sender, e) => viewModel.Cleanup();
        }
    }
}
