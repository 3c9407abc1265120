/*
 * Shows a first-run tip image chosen by the page argument, and hides itself when its button is
 * clicked.
 */
using AudioClips.Desktop.Handlers;
using AudioClips.DeskTop.NF.Properties;
using System.Windows;
using System.Windows.Controls;

namespace AudioClips.Desktop.Views.Controls
{
    /// <summary>
    /// FirstRunTipControl.xaml 的互動邏輯
    /// </summary>
    public partial class FirstRunTipControl : UserControl
    {
        public FirstRunTipControl(string page)
        {
            InitializeComponent();
            // Only the exact string "left" selects the first image from resources; any other
            // value, null included, shows the second.
            if (page == "left")
            {
                TipImage1.Source = AudioClips.DeskTop.NF.Properties.Resources.Clips.ToBitmapSource();
                TipImage1.Visibility = Visibility.Visible;
            }
            else
            {
                TipImage2.Source = AudioClips.DeskTop.NF.Properties.Resources.Merge.ToBitmapSource();
                TipImage2.Visibility = Visibility.Visible;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing hides the control and frees its layout space, but the control stays in
            // the tree.
            Visibility = Visibility.Collapsed;
        }
    }
}
