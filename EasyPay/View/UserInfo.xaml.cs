/*
 * Loads the user info control's XAML and binds it to a new UserInfoViewModel, one per control
 * instance.
 */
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

            this.DataContext = new UserInfoViewModel();
        }
    }
}
