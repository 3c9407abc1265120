/*
 * Code-behind that gives the leave prompt a new LeaveViewModel as its data context.
 */
using EasyPay.ViewModel;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// LeaveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LeaveWindow : UserControl
    {
        public LeaveWindow()
        {
            InitializeComponent();
            this.DataContext = new LeaveViewModel();
        }
    }
}
