/*
 * Code-behind for the conversion page. Files dropped on the frame are handed as paths to the
 * conversion view model, and unloading the page removes every messenger registration held by the
 * page.
 */
using System.Windows;
using System.Windows.Controls;
using AudioClips.DeskTop.NF.ViewModels.PageViewModels;
using GalaSoft.MvvmLight.Ioc;

namespace AudioClips.Desktop.Views.Pages
{
    /// <summary>
    /// Interaction logic for AudioConvertPage.xaml
    /// </summary>
    public partial class AudioConvertPage : Page
    {
        public AudioConvertPage()
        {
            InitializeComponent();
        }
        #region UI事件
        private void dg_Frame_Drop(object sender, DragEventArgs e)
        {

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Paths go through without any extension filtering, and the returned task is not
                // awaited.
                SimpleIoc.Default.GetInstance<AudioConvertPageViewModel>().SetSourceAsync(fileList);
            }
        }
        #endregion

        private void Page_AudioConvertPage_Unloaded(object sender, RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }
    }
}
