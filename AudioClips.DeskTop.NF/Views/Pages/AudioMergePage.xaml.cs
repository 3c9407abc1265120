/*
 * Code-behind for the merge page, which gathers audio files, lets the user reorder them by
 * dragging and exports them as one file. Files arrive by drag-and-drop or from a multi-select open
 * dialog requested through the messenger. Both paths filter them through FilePathVertify, using
 * extensions taken from the open-file filter, and pass the files that remain to the merge view
 * model. Messenger registration lasts only from Loaded to Unloaded. The merge button follows the
 * clip page's quota, save-dialog and overlay flow, with an added check that the target file is not
 * in use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AudioClips.DeskTop.NF;
using AudioClips.DeskTop.NF.ViewModels;
using AudioClips.DeskTop.NF.ViewModels.PageViewModels;
using AudioClips.Desktop.Enums;
using AudioClips.Desktop.Models;
using AudioClips.Desktop.Views.Controls;
using AudioClips.Desktop.Views.Windows;
using EasyPay;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using NAudioService.Shared.Models;

namespace AudioClips.Desktop.Views.Pages
{
    /// <summary>
    /// Interaction logic for AudioMergePage.xaml
    /// </summary>
    public partial class AudioMergePage : Page
    {
        /// <summary>
        /// Extension patterns such as "*.mp3", built once in the constructor. FilePathVertify
        /// compares against them exactly after lowercasing, so only lowercase entries can ever
        /// match.
        /// </summary>
        string[] _allowedFileExtensions;
        public AudioMergePage()
        {
            // The filter string alternates descriptions and patterns around '|'. The regex keeps
            // segments holding a "*.ext" pattern of 3 or 4 characters with no semicolon next to
            // it, so a grouped list like "*.mp3;*.wav" is dropped and a lone "*.mp3" is kept.
            _allowedFileExtensions = AudioClips.DeskTop.NF.Properties.Resources.OpenFileType.Split('|').Where(item => Regex.IsMatch(item, @"(?<!;)\*\.[a-z0-9A-Z]{3,4}(?!;)")).ToArray() ?? new string[0];
            InitializeComponent();
            // Same one-time tip pattern as the clip page, with its own flag and the tip placed on
            // the right.
            if (AudioClips.DeskTop.NF.Properties.Settings.Default.IsFirstMerge.Equals("1"))
            {
                FirstRunTipControl f = new FirstRunTipControl("right");
                MainGrid.Children.Add(f);
                AudioClips.DeskTop.NF.Properties.Settings.Default.IsFirstMerge = "0";
                AudioClips.DeskTop.NF.Properties.Settings.Default.Save();
            }
            Loaded += AudioMergePage_Loaded;
            Unloaded += AudioMergePage_Unloaded;
        }

        private void AudioMergePage_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void AudioMergePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Each Loaded registers again, and the Unregister in Unloaded removes all of them, so
            // returning to the page does not stack duplicate handlers.
            Messenger.Default.Register<(string id, OperationType type, object param)>(this, param => AudioMergePageMessageAction(param));
        }
        private void AudioMergePageMessageAction((string id, OperationType type, object param) param)
        {
            // An empty or whitespace id addresses every listener; otherwise the message must name
            // this page exactly. Operation types other than the two handled are ignored.
            if (string.IsNullOrWhiteSpace(param.id) || param.id.Equals(nameof(AudioMergePage)))
            {
                switch (param.type)
                {
                    case OperationType.SelectionFile_Multiselect:
                        {
                            SelectionFile();
                            break;
                        }
                    case OperationType.MsgWindow:
                        {
                            new MsgWindow(param.param?.ToString() ?? "") { Owner = Application.Current.MainWindow }.ShowDialog();
                            break;
                        }

                    default:
                        break;
                }
            }
        }

        private void ContentControl_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // A drop whose sender is a ListBoxItem is ignored here, so only drops raised on other
            // elements add files.
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                return;
            }
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                List<string> files = new List<string>();
                Array fileList = (Array)e.Data.GetData(System.Windows.DataFormats.FileDrop);
                foreach (var item in fileList)
                {
                    if (item is string it && FilePathVertify(it))
                    {

                        files.Add(it);
                    }
                }
                if (files.Count() > 0)
                {
                    // The load is not awaited, so the selection below uses whatever rows the list
                    // holds at this moment.
                    _ = SimpleIoc.Default.GetInstance<AudioMergePageViewModel>().SetSourceAsync(files.ToArray());
                    ListBox_AudioList.SelectedIndex = ListBox_AudioList.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Returns true only for an existing file whose suffix from the last dot, lowercased and
        /// prefixed with '*', is in the allowed list. Example: C:\a\Song.MP3 gives ".MP3", then
        /// "*.mp3", which passes when "*.mp3" was kept from the filter. A name with no dot, or with
        /// its only dot at index 0, fails. A dot that appears only in a folder name gives a suffix
        /// containing a path separator, which matches nothing.
        /// </summary>
        private bool FilePathVertify(string val)
        {
            if (File.Exists(val))
            {
                int index = val.LastIndexOf('.');
                if (index > 0)
                {
                    if (_allowedFileExtensions.Contains('*' + val.Substring(index).ToLower()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void SelectionFile()
        {
            // Reached only through the messenger; selected files are filtered exactly like dropped
            // ones before reaching the view model.
            Microsoft.Win32.OpenFileDialog openFileDialog = new()
            {
                Title = Application.Current.FindResource("IndexPage_ButtonSelectionFileTitle")?.ToString(),
                Filter = AudioClips.DeskTop.NF.Properties.Resources.OpenFileType,
                RestoreDirectory = true,
                Multiselect = true,
            };
            if (openFileDialog.ShowDialog() == true)
            {
                List<string> files = new List<string>();
                foreach (var item in openFileDialog.FileNames)
                {
                    if (FilePathVertify(item))
                    {
                        files.Add(item);
                    }
                }
                if (files.Count() > 0)
                {
                    _ = SimpleIoc.Default.GetInstance<AudioMergePageViewModel>().SetSourceAsync(files.ToArray());
                }
            }
        }


        private async void AudioMergeButton_Clicked(object sender, RoutedEventArgs e)
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("合并-合并");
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
                    // The comparison with true.Equals treats any result other than exactly true as
                    // free to write. A busy target ends the click with a message and without
                    // showing the overlay.
                    if (true.Equals(Common.Utilities.Helpers.FileHelper.IsFileBeingUsed(sfd.FileName)))
                    {
                        new MsgWindow(Application.Current.FindResource("TargetFileIsUsed")?.ToString() ?? "") { Owner = Application.Current.MainWindow }.ShowDialog();
                        return;
                    }
                    // Progress text starts at "0" here, and the overlay stays up until the await
                    // finishes.
                    SimpleIoc.Default.GetInstance<MainWindowViewModel>().ProgressText = "0";
                    MainWindow.Instance.Loading = true;
                    // Counted as a success only when the view model reports true and the output
                    // file exists; the overlay is cleared on both branches.
                    if (await SimpleIoc.Default.GetInstance<AudioMergePageViewModel>().AudioMergeCommandAsync(sfd.FileName)
                        && File.Exists(sfd.FileName))
                    {
                        new MsgWindow(Application.Current.FindResource("Merge_Success")?.ToString() ?? "", sfd.FileName) { Owner = Application.Current.MainWindow }.ShowDialog();
                        if (!SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
                        {
                            ConfigViewModel.Instance.UsedCount++;
                        }
                        MainWindow.Instance.Loading = false;
                    }
                    else
                    {
                        new MsgWindow(Application.Current.FindResource("Merge_Faild")?.ToString() ?? "") { Owner = Application.Current.MainWindow }.ShowDialog();
                        MainWindow.Instance.Loading = false;
                    }
                }
            }
            else
            {
                UserAccountHelper.DefaultAccount.ShowPurchaseView();
            }
        }

        /// <summary>
        /// Starts a reorder drag only when all of these hold: the left button is down, the press
        /// landed on an element whose type is named Border, the row under the pointer is the
        /// selected row, and that row's content is an AudioObject. DoDragDrop does not return until
        /// the drop finishes.
        /// </summary>
        private void ListBox_AudioList_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.OriginalSource.GetType().Name.Equals("Border"))
                {
                    Point p = e.GetPosition(ListBox_AudioList);
                    HitTestResult result = VisualTreeHelper.HitTest(ListBox_AudioList, p);
                    if (result == null)
                    {
                        return;
                    }
                    var item = Utils.FindVisualParent<ListBoxItem>(result.VisualHit);
                    if (item == null || item.Content != ListBox_AudioList.SelectedItem)
                    {
                        return;
                    }
                    if (item.Content is AudioObject sourceObject)
                    {
                        DataObject dragData = new DataObject(sourceObject);
                        DragDrop.DoDragDrop(ListBox_AudioList, dragData, DragDropEffects.Move);
                    }
                }
            }
        }

        /// <summary>
        /// Completes a reorder: it finds the dragged AudioObject and the row under the pointer in
        /// the view model's collection, then moves the source to the target's index. Dropping an
        /// item on itself, dropping off any row, or dropping with no AudioObject payload changes
        /// nothing.
        /// </summary>
        private async void ListBox_AudioList_OnDrop(object sender, DragEventArgs e)
        {
            var vmOC = SimpleIoc.Default.GetInstance<AudioMergePageViewModel>().AudioObservableCollection;
            Point p = e.GetPosition(ListBox_AudioList);
            HitTestResult result = VisualTreeHelper.HitTest(ListBox_AudioList, p);
            if (result == null)
            {
                return;
            }
            var sourceObject = e.Data.GetData(typeof(AudioObject)) as AudioObject;
            var sourceIndex = await Task.Run(() => { return vmOC.IndexOf(sourceObject); });
            if (sourceObject == null)
            {
                return;
            }

            var item = Utils.FindVisualParent<ListBoxItem>(result.VisualHit);
            if (item is null)
            {
                return;
            }
            var targetObject = item.Content as AudioObject;
            var targetIndex = await Task.Run(() => { return vmOC.IndexOf(targetObject); });
            if (targetObject == sourceObject)
            {
                return;
            }
            // Only targets above the last row move anything; a drop on the last row leaves the
            // order unchanged. Example: with 4 items, dropping item 0 on item 2 calls Move(0, 2),
            // but dropping it on item 3 does nothing.
            if (targetIndex < vmOC.Count - 1)
            {
                vmOC.Move(sourceIndex, targetIndex);
            }
        }
    }

    internal static class Utils
    {
        /// <summary>
        /// Walks up the visual tree, starting with obj itself, and returns the first element of
        /// type T. Returns null when it passes the root without a match.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                {
                    return obj as T;
                }

                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }
    }
}
