/*
 * Code-behind that gives the accompaniment dialog its own view model as data context.
 */
using System.Windows.Controls;
using AudioClips.DeskTop.NF.ViewModels;

namespace AudioClips.DeskTop.Views
{
    /// <summary>
    /// AccompanimentExtractionView.xaml 的交互逻辑
    /// </summary>
    public partial class AccompanimentExtractionView : UserControl
    {
        public AccompanimentExtractionView()
        {
            InitializeComponent();
            // Each view gets a fresh view model, so FilePath and TargetPath start empty.
            this.DataContext = new AccompanimentExtractionViewModel();
        }
    }
}
