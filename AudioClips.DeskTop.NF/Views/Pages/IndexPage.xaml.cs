/*
 * Code-behind for a start page where five feature buttons each accept files, either by a click
 * that opens an OpenFileDialog or by drag and drop. Clip, merge and format-conversion inputs go to
 * the IndexPageViewModel resolved from SimpleIoc by calling Cleanup, then a file-loading method,
 * then a clicked method, in that order. Audio and accompaniment extraction instead show a dialog
 * in the "Main" host. They do this only when ConfigViewModel.Remain is above zero or
 * MainWindowViewModel.IsVIP is set, and otherwise open the purchase view. Clip and merge paths
 * must pass FilePathVertify, which checks that the file exists and that its extension is in the
 * list built in the constructor.
 */
using AudioClips.Desktop.Handlers;
using AudioClips.DeskTop.Views;
using AudioClips.DeskTop.NF.Properties;
using AudioClips.DeskTop.NF.ViewModels;
using AudioClips.DeskTop.NF.ViewModels.PageViewModels;
using EasyPay;
using GalaSoft.MvvmLight.Ioc;
using GoogleAnalysis.Shared;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Properties = AudioClips.DeskTop.NF.Properties;

namespace AudioClips.Desktop.Views.Pages
{
    /// <summary>
    /// IndexPage.xaml 的交互逻辑
    /// </summary>
    public partial class IndexPage : Page
    {
        /// <summary>
        /// Entries come from the OpenFileType filter text. FilePathVertify compares each whole
        /// entry with "*" plus a lowercased extension, so an entry counts only if it is exactly one
        /// lowercase pattern such as "*.mp3".
        /// </summary>
        private string[] _allowedFileExtensions;

        public IndexPage()
        {
            // Splits the filter text on '|' and keeps each piece in which the regex finds a match
            // anywhere. The regex wants "*." and three or four letters or digits, with no ';'
            // right before or after. Kept pieces are not trimmed, so a label that contains a
            // pattern stays whole and never equals a lookup key.
            _allowedFileExtensions = Properties.Resources.OpenFileType
                .Split('|')
                .Where(item => Regex.IsMatch(item, @"(?<!;)\*\.[a-z0-9A-Z]{3,4}(?!;)"))?.ToArray() ?? new string[0];

            // Runs after the extension list is built and before LogoImage is used, since named
            // XAML elements are only assigned by InitializeComponent.
            InitializeComponent();

            LogoImage.Source = Properties.Resources.storelogo1.ToBitmapSource();
        }
        /// <summary>
        /// Handles a drop on the clip button. The first dropped item must exist and have an allowed
        /// extension, or the drop is ignored with no message.
        /// </summary>
        private void Left_SvgButton_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // GetValue(0) takes the first entry of the dropped path array, and any further
                // files are silently left out.
                string fileName = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
                if (!string.IsNullOrWhiteSpace(fileName) && FilePathVertify(fileName))
                {
                    AnalysisServices.SendDataBuriedPoint("首页-剪辑");
                    // Same Cleanup, load, clicked sequence as Left_SvgButton_Clicked, and each
                    // call resolves the default IndexPageViewModel from SimpleIoc again.
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().Cleanup();
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().LeftButtonFileDropEvent(fileName);
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().LeftButtonClicked();
                }
            }
        }
        private void Right_SvgButton_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Collects each dropped item that is a string and passes FilePathVertify, in drop
                // order. A failing path is skipped on its own and does not reject the whole drop.
                List<string> filenames = new List<string>();
                foreach (var item in (Array)e.Data.GetData(DataFormats.FileDrop))
                {
                    if (item is string filename)
                    {
                        if (FilePathVertify(filename))
                        {
                            filenames.Add(filename);
                        }
                    }
                }
                // If no path passed, nothing happens, and that includes the analytics event, which
                // drops send only once input is accepted.
                if (filenames.Count() > 0)
                {
                    AnalysisServices.SendDataBuriedPoint("首页-合并");

                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().Cleanup();
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().RightButtonFileDropEvent(filenames.ToArray());
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().RightButtonClicked();
                }
            }
        }
        /// <summary>
        /// The quota check comes before the data check, so with Remain at zero and no VIP the
        /// purchase view opens for any drop, even one that carries no files.
        /// </summary>
        private void AudioExtractionSvgButton_Drop(object sender, DragEventArgs e)
        {
            if (SimpleIoc.Default.GetInstance<ConfigViewModel>().Remain > 0 ||
                SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] vals = (string[])e.Data.GetData(DataFormats.FileDrop);

                    // Exactly one path is accepted, and a drop of two or more files does nothing.
                    if (vals.Length == 1)
                    {
                        // This is a substring test on the raw filter text. It is case-sensitive,
                        // unlike FilePathVertify, which lowers the extension first. A path with no
                        // extension, such as a folder, is refused.
                        if (Path.HasExtension(vals.First()) && Properties.Resources.OpenVideoFileType.Contains(Path.GetExtension(vals.First())))
                        {
                            AnalysisServices.SendDataBuriedPoint("首页-音频提取");

                            // FilePath is set in the Initialize callback. The task from
                            // GetResultAsync is not awaited, so the handler returns once the
                            // dialog is shown.
                            Dialog.Show<AudioExtractionView>("Main")
                                .Initialize<AudioExtractionViewModel>(v =>
                                {
                                    v.FilePath = vals.First();
                                })
                                .GetResultAsync<object>();
                        }
                    }
                }
            }
            else
            {
                UserAccountHelper.DefaultAccount.ShowPurchaseView();
            }
        }
        /// <summary>
        /// Mirrors the audio-extraction drop, using the audio filter and the accompaniment dialog
        /// instead of the video filter and audio dialog.
        /// </summary>
        private void AccompanimentExtractionSvgButton_Drop(object sender, DragEventArgs e)
        {
            if (SimpleIoc.Default.GetInstance<ConfigViewModel>().Remain > 0 ||
                SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] vals = (string[])e.Data.GetData(DataFormats.FileDrop);

                    if (vals.Length == 1)
                    {
                        // Like the video check above, this is a case-sensitive substring test on
                        // the raw filter text, so a path ending in ".MP3" passes only if the
                        // filter text holds ".MP3" in that case.
                        if (Path.HasExtension(vals.First()) && Properties.Resources.OpenAudioFileType.Contains(Path.GetExtension(vals.First())))
                        {
                            AnalysisServices.SendDataBuriedPoint("首页-伴奏提取");

                            Dialog.Show<AccompanimentExtractionView>("Main")
                                .Initialize<AccompanimentExtractionViewModel>(v =>
                                {
                                    v.FilePath = vals.First();
                                })
                                .GetResultAsync<object>();
                        }
                    }
                }
            }
            else
            {
                UserAccountHelper.DefaultAccount.ShowPurchaseView();
            }

        }
        private void FormatConversionSvgButton_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Dropped files with no extension, or one that does not appear in the audio filter,
                // are discarded. No existence check is made here, unlike the clip and merge drops.
                string[] files = ((string[])e.Data.GetData(DataFormats.FileDrop)).Where(x => Path.HasExtension(x) && Properties.Resources.OpenAudioFileType.Contains(Path.GetExtension(x))).ToArray();
                // With nothing left after filtering the drop is ignored, and format conversion has
                // no Remain or VIP check.
                if (files.Length > 0)
                {
                    AnalysisServices.SendDataBuriedPoint("首页-格式转化");

                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().Cleanup();
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().AudioConvertDropEvent(files);
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().AudioConvertClicked();
                }
            }
        }
        /// <summary>
        /// Returns true only for an existing file whose lowercased extension forms an allowed
        /// entry, and a missing file returns false before its name is examined.
        /// </summary>
        private bool FilePathVertify(string val)
        {
            if (File.Exists(val))
            {
                int startIndex = val.LastIndexOf('.');
                // startIndex > 0 rules out a name with no dot (-1) and a dot at index 0. Example:
                // "D:\music\Song.MP3" gives ".MP3", lowered to ".mp3", so "*.mp3" is looked up. An
                // extensionless file under "D:\a.b\song" yields ".b\song", which matches nothing.
                if (startIndex > 0 && _allowedFileExtensions.Contains(@"*" + val.Substring(startIndex).ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        private void Left_SvgButton_Clicked(object sender, RoutedEventArgs e)
        {
            // The analytics event is sent before the dialog opens, so a cancelled dialog is still
            // counted.
            AnalysisServices.SendDataBuriedPoint("首页-剪辑");

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = Application.Current.FindResource("IndexPage_ButtonSelectionFileTitle")?.ToString(),
                Filter = Properties.Resources.OpenFileType,
                RestoreDirectory = true
            };
            // A file picked through the filtered dialog still goes through FilePathVertify, so it
            // must also exist and match the extension list.
            if (openFileDialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(openFileDialog.FileName) && FilePathVertify(openFileDialog.FileName))
            {
                SimpleIoc.Default.GetInstance<IndexPageViewModel>().Cleanup();
                SimpleIoc.Default.GetInstance<IndexPageViewModel>().LeftButtonFileDropEvent(openFileDialog.FileName);
                SimpleIoc.Default.GetInstance<IndexPageViewModel>().LeftButtonClicked();
            }
        }
        private void Right_SvgButton_Clicked(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendDataBuriedPoint("首页-合并");

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = Application.Current.FindResource("IndexPage_ButtonSelectionFileTitle")?.ToString(),
                Filter = Properties.Resources.OpenFileType,
                RestoreDirectory = true,
                Multiselect = true
            };
            // With Multiselect, FileNames holds every pick, and each one is checked on its own as
            // in the merge drop before the passing ones reach the view model.
            if (openFileDialog.ShowDialog() == true)
            {
                List<string> filenames = new List<string>();
                foreach (var item in openFileDialog.FileNames)
                {
                    if (FilePathVertify(item))
                    {
                        filenames.Add(item);
                    }
                }
                if (filenames.Count() > 0)
                {
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().Cleanup();
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().RightButtonFileDropEvent(filenames.ToArray());
                    SimpleIoc.Default.GetInstance<IndexPageViewModel>().RightButtonClicked();
                }
            }
        }

        private void AudioExtraction_Clicked(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendDataBuriedPoint("首页-音频提取");

            OpenFileDialog ofd = new OpenFileDialog
            {
                Title = Application.Current.FindResource("IndexPage_ButtonSelectionFileTitle")?.ToString(),
                Filter = Properties.Resources.OpenVideoFileType,
                RestoreDirectory = true
            };
            if (ofd.ShowDialog() == true)
            {
                // Unlike the drop version, the quota is checked only after a file is picked, and
                // the pick is tested against nothing beyond the dialog filter.
                if (SimpleIoc.Default.GetInstance<ConfigViewModel>().Remain > 0 ||
                    SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
                {
                    // FilePath carries the chosen path into AudioExtractionViewModel, and the
                    // dialog's task is not awaited.
                    Dialog.Show<AudioExtractionView>("Main")
                        .Initialize<AudioExtractionViewModel>(v =>
                        {
                            v.FilePath = ofd.FileName;
                        })
                        .GetResultAsync<object>();
                }
                else
                {
                    UserAccountHelper.DefaultAccount.ShowPurchaseView();
                }
            }
        }

        private void FormatConversion_Clicked(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendDataBuriedPoint("首页-格式转化");

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = Application.Current.FindResource("IndexPage_ButtonSelectionFileTitle")?.ToString(),
                Filter = Properties.Resources.OpenAudioFileType,
                RestoreDirectory = true,
                Multiselect = true
            };
            if (openFileDialog.ShowDialog() == true)
            {
                // FileNames is passed as picked, with no FilePathVertify or extension test as in
                // the format-conversion drop. A cancelled dialog skips all three calls.
                SimpleIoc.Default.GetInstance<IndexPageViewModel>().Cleanup();
                SimpleIoc.Default.GetInstance<IndexPageViewModel>().AudioConvertDropEvent(openFileDialog.FileNames);
                SimpleIoc.Default.GetInstance<IndexPageViewModel>().AudioConvertClicked();
            }
        }

        /// <summary>
        /// Same flow as AudioExtraction_Clicked, with the audio filter and the accompaniment
        /// dialog.
        /// </summary>
        private void AccompanimentExtraction_Clicked(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendDataBuriedPoint("首页-伴奏提取");

            OpenFileDialog ofd = new OpenFileDialog
            {
                Title = Application.Current.FindResource("IndexPage_ButtonSelectionFileTitle")?.ToString(),
                Filter = Properties.Resources.OpenAudioFileType,
                RestoreDirectory = true
            };
            if (ofd.ShowDialog() == true)
            {
                if (SimpleIoc.Default.GetInstance<ConfigViewModel>().Remain > 0 ||
                    SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
                {
                    Dialog.Show<AccompanimentExtractionView>("Main")
                        .Initialize<AccompanimentExtractionViewModel>(v =>
                        {
                            v.FilePath = ofd.FileName;
                        })
                        .GetResultAsync<object>();
                }
                else
                {
                    UserAccountHelper.DefaultAccount.ShowPurchaseView();
                }
            }
        }
    }
}
