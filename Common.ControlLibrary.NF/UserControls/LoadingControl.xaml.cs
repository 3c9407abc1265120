using System.Windows.Controls;

namespace Common.ControlLibrary.UserControls
{
    /// <summary>
    /// Interaction logic for LoadingControl.xaml
    /// </summary>
    public partial class LoadingControl : UserControl
    {
        /// <summary>
        /// The rings spin from Loaded triggers in XAML, so no code is needed here.
        /// </summary>
        public LoadingControl()
        {
            InitializeComponent();
        }
    }
}
