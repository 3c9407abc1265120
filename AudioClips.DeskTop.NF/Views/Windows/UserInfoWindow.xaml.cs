/*
 * Dialog with close and buy-now buttons: close returns false, while buy-now returns true and then
 * opens the VIP window modally, owned by the main window.
 */
using System.Windows;

namespace AudioClips.Desktop.Views.Windows
{
    /// <summary>
    /// UserInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoWindow : Window
    {
        /// <inheritdoc />
        public UserInfoWindow()
        {
            InitializeComponent();
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void BuyNow_Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting the result closes this dialog; the VIP window then opens as a separate modal
            // dialog.
            this.DialogResult = true;
            VIPWindow vipWindow = new VIPWindow();
            vipWindow.Owner = Application.Current.MainWindow;
            vipWindow.ShowDialog();
        }
    }
}
