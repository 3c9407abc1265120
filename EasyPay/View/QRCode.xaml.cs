/*
 * Loads the QR code control's XAML and gives it a fresh QRCodeViewModel as its data context.
 */
using EasyPay.ViewModel;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// QRCode.xaml 的交互逻辑
    /// </summary>
    public partial class QRCode : UserControl
    {
        public QRCode()
        {
            InitializeComponent();

            this.DataContext = new QRCodeViewModel();
        }
    }
}
