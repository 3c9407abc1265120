/*
 * Shows information and, when a button is clicked, opens a link made from that button's Tag
 * followed by its Content, through the LinkService taken from the SimpleIoc container.
 */
using AudioClips.DeskTop.NF.Properties;
using GalaSoft.MvvmLight.Ioc;
using System.Windows;
using System.Windows.Controls;
using AudioClips.Desktop.Services;

namespace AudioClips.Desktop.Views.Controls
{
    /// <summary>
    /// CompanyInformationControl.xaml 的交互逻辑
    /// </summary>
    public partial class CompanyInformationControl : System.Windows.Controls.UserControl
    {
        public CompanyInformationControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button button)
            {
                // Tag and Content are joined as text with no separator, and a null value adds
                // nothing.
                SimpleIoc.Default.GetInstance<LinkService>().Link($"{button.Tag}{button.Content}");
            }
        }
    }
}
