/*
 * Code-behind for a settings page whose constructor only loads its XAML content via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace AudioClips.Desktop.Views.Pages
{
    /// <summary>
    /// SettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingPage : Page
    {

        public SettingPage()
        {
            InitializeComponent();
        }
    }
}
