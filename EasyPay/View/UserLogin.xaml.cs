/*
 * Loads the login control's XAML and sets a new UserLoginViewModel as the data context that its
 * bindings read.
 */
using EasyPay.ViewModel;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// UserLogin.xaml 的交互逻辑
    /// </summary>
    public partial class UserLogin : UserControl
    {
        public UserLogin()
        {
            InitializeComponent();

            this.DataContext = new UserLoginViewModel();
        }
    }
}
