/*
 * Only loads the VIP tip control's XAML; unlike the other views here, it assigns no view model in
 * code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EasyPay.View
{
    /// <summary>
    /// VipInfoTip.xaml 的交互逻辑
    /// </summary>
    public partial class VipInfoTip : UserControl
    {
        public VipInfoTip()
        {
            InitializeComponent();
        }
    }
}
