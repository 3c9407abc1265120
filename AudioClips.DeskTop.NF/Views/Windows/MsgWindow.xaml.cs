/*
 * Modal message dialog showing a given text; the two-argument form also shows a link button that
 * opens Explorer with the given path selected. Either button closes the dialog with a true result.
 */
using System.Diagnostics;
using System.Windows;

namespace AudioClips.Desktop.Views.Windows
{
    /// <summary>
    /// MsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MsgWindow : Window
    {
        private string _linkUri;
        
        /// <inheritdoc />
        public MsgWindow(string tipText)
        {
            InitializeComponent();
            TipText.Text = tipText;
        }
        
        public MsgWindow(string tipText, string linkUri)
        {
            InitializeComponent();
            TipText.Text = tipText;
            this._linkUri = linkUri;
            LinkButton.Visibility =  Visibility.Visible;

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it.
            this.DialogResult = true;
        }
        private void Link_Button_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "Explorer.exe";
            // "/e,/select," makes Explorer open the containing folder with that item highlighted;
            // the quotes keep paths with spaces intact.
            psi.Arguments = "/e,/select,\"" + _linkUri + "\""; // 选择指定的文件
            Process.Start(psi);

            this.DialogResult = true;
        }
    }
}
