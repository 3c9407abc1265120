/*
 * Code-behind that binds the audio-extraction dialog to a new AudioExtractionViewModel.
 */
using System.Windows.Controls;
using AudioClips.DeskTop.NF.ViewModels;

namespace AudioClips.DeskTop.Views
{
    /// <summary>
    /// AudioExtractionView.xaml 的交互逻辑
    /// </summary>
    public partial class AudioExtractionView : UserControl
    {
        public AudioExtractionView()
        {
            InitializeComponent();
            // A new view model per view, so no path carries over between dialogs.
            this.DataContext = new AudioExtractionViewModel();
        }
    }
}
