using EasyPay.ViewModel;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EasyPay.View
{
    /// <summary>
    /// UserInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfo : UserControl
    {
        public UserInfo()
        {
            InitializeComponent();

            // A fresh view model per instance, so nothing is shared between views.
            this.DataContext = new UserInfoViewModel();
        }
    }
}
