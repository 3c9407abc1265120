/*
 * Code-behind for the clipping page. On its first-ever construction the page shows a one-time tip
 * and clears the saved flag for it. Its button handler runs one clip export: it checks that the
 * user still has free uses or is VIP, then asks for a target file. While the page view model
 * writes the clip, it shows the shared loading overlay, then reports the result in a modal message
 * window and counts the use for non-VIP users.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using AudioClips.DeskTop.NF;
using AudioClips.DeskTop.NF.Properties;
using AudioClips.DeskTop.NF.ViewModels;
using AudioClips.DeskTop.NF.ViewModels.PageViewModels;
using AudioClips.Desktop.Models;
using AudioClips.Desktop.Views.Controls;
using AudioClips.Desktop.Views.Windows;
using EasyPay;
using GalaSoft.MvvmLight.Ioc;
using NAudioService.Shared.Models;

namespace AudioClips.Desktop.Views.Pages
{
    /// <summary>
    /// AudioClipsPage.xaml 的交互逻辑
    /// </summary>
    public partial class AudioClipsPage : Page
    {
        public AudioClipsPage()
        {
            InitializeComponent();

            // The setting is a string flag, and "0" is saved at once, so the tip appears only the
            // first time this page is ever constructed.
            if (AudioClips.DeskTop.NF.Properties.Settings.Default.IsFirstClips.Equals("1"))
            {
                FirstRunTipControl f = new FirstRunTipControl("left");
                MainGrid.Children.Add(f);
                AudioClips.DeskTop.NF.Properties.Settings.Default.IsFirstClips = "0";
                AudioClips.DeskTop.NF.Properties.Settings.Default.Save();
            }
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("剪辑-剪辑");
            // When no uses remain and the user is not VIP, the purchase view opens instead of the
            // save dialog.
            if (SimpleIoc.Default.GetInstance<ConfigViewModel>().Remain > 0 || SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
            {
                Microsoft.Win32.SaveFileDialog sfd = new()
                {
                    Title = Application.Current.FindResource("IndexPage_ButtonSaveFileTitle")?.ToString(),
                    Filter = AudioClips.DeskTop.NF.Properties.Resources.SaveFileType,
                    FileName = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                };
                if (sfd.ShowDialog() == true)
                {
                    SimpleIoc.Default.GetInstance<MainWindowViewModel>().ProgressText = null;
                    MainWindow.Instance.Loading = true;
                    // Success needs both a true result from the view model and the output file
                    // existing on disk.
                    if (await SimpleIoc.Default.GetInstance<AudioClipsPageViewModel>().AudioClipsCommandAsync(sfd.FileName)
                        && File.Exists(sfd.FileName))
                    {
                        new MsgWindow(Application.Current.FindResource("Clip_Success")?.ToString() ?? "", sfd.FileName ?? "")
                        { Owner = Application.Current.MainWindow }.ShowDialog();
                        // Only successful exports by non-VIP users consume a use; failures never
                        // change the counter.
                        if (!SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
                        {
                            ConfigViewModel.Instance.UsedCount++;
                        }
                        MainWindow.Instance.Loading = false;
                    }
                    else
                    {
                        new MsgWindow(Application.Current.FindResource("Clip_Faild")?.ToString() ?? "") { Owner = Application.Current.MainWindow }.ShowDialog();
                        MainWindow.Instance.Loading = false;
                    }
                }
            }
            else
            {
                UserAccountHelper.DefaultAccount.ShowPurchaseView();
            }
        }
    }
}
