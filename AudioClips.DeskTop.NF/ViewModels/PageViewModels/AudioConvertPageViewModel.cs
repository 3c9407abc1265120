/*
 * Drives the batch audio format converter page. Files picked in a dialog or passed to
 * SetSourceAsync are probed on a worker thread into AudioInfo items. The selected item is
 * previewed through one shared WaveOutEvent and AudioFileReader pair. ConvertAudio runs FFmpeg
 * once per item on a background task and updates each item's progress and state as it goes.
 * Conversion goes ahead only when the configuration's remaining count covers the whole list or the
 * user is VIP; otherwise the purchase view opens.
 */
using AudioClips.DeskTop.NF.Help;
using AudioClips.DeskTop.NF.Models;
using EasyPay.Tool;
using EasyPay;
using GoogleAnalysis.Shared;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using NAudio.Wave;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace AudioClips.DeskTop.NF.ViewModels.PageViewModels;

/// <summary>
/// 音频格式转换器页面视图模型
/// </summary>
public class AudioConvertPageViewModel : ViewModelBase
{
    /// <summary>
    /// Reader for the file being previewed. It is replaced whenever a different file is played, and
    /// closed on remove, clear and cleanup.
    /// </summary>
    private AudioFileReader AudioReader { get; set; }

    /// <summary>
    /// 音频列表视频格式转音频
    /// </summary>
    public ObservableCollection<AudioInfo> AudioInfos { get; set; } = new ObservableCollection<AudioInfo>();

    /// <summary>
    /// 导出自定义文件夹绝对路径
    /// </summary>
    public string ExportCustomPath
    {
        get => exportCustomPath;
        set => Set(() => ExportCustomPath, ref exportCustomPath, value, true);
    }

    /// <summary>
    /// 导出到原文件夹
    /// </summary>
    public bool IsExportOrginal
    {
        get => this.isExportOrginal;
        set => this.isExportOrginal = value;
    }
    /// <summary>
    /// ConvertAudio chooses the output folder from IsExportOrginal alone and does not read this
    /// flag.
    /// </summary>
    private bool isExportCustom = false;

    /// <summary>
    /// 导出到自定义文件夹
    /// </summary>
    public bool IsExportCustom
    {
        get => this.isExportCustom;
        set => this.isExportCustom = value;
    }
    private string? playVideoSource;

    public string PlayVideoSource
    {
        get => this.playVideoSource;
        // PlayerVisible is derived from this source, so its change is raised after every set.
        set { Set(() => PlayVideoSource, ref playVideoSource, value, true); RaisePropertyChanged(() => this.PlayerVisible); }
    }

    private string? convertAudioFormat;
    /// <summary>
    /// 转换音频格式
    /// </summary>
    public string? ConvertAudioFormat
    {
        get => this.convertAudioFormat;
        set { Set(() => ConvertAudioFormat, ref convertAudioFormat, value, true); RaisePropertyChanged("ConvertAudioFormat"); }
    }
    /// <summary>
    /// 试听音频命令
    /// </summary>
    public RelayCommand PlayAudioCommand { get; set; }

    /// <summary>
    /// 暂停音频命令
    /// </summary>
    public RelayCommand PauseAudioCommand { get; set; }

    /// <summary>
    /// 打开文件夹命令
    /// </summary>
    public RelayCommand OpenFolderCommand { get; set; }

    /// <summary>
    /// 移除音频命令
    /// </summary>
    public RelayCommand RemoveAudioCommand { get; set; }

    /// <summary>
    /// 格式转换命令
    /// </summary>
    public RelayCommand ConvertAudioCommand { get; set; }

    /// <summary>
    /// 添加音频命令
    /// </summary>
    public RelayCommand AddAudioCommand { get; set; }

    /// <summary>
    /// 清除音频列表命令
    /// </summary>
    public RelayCommand ClearAudioListCommand { get; set; }

    /// <summary>
    /// 转换修改路径类型命令
    /// </summary>
    public RelayCommand ChangedExportCommand { get; set; }

    /// <summary>
    /// 已选择音频信息
    /// </summary>
    public AudioInfo SelectedAudioInfo { get; set; }

    /// <summary>
    /// Backing field for UserTime. It starts at 0, so RestTime starts at 3.
    /// </summary>
    int useTime;
    /// <summary>
    /// 剩余转换次数
    /// </summary>
    public int RestTime
    {
        get
        {
            // Free conversions left out of three, never negative: UserTime 1 gives 2, and UserTime
            // 5 gives 0 rather than -2.
            return 3 - UserTime >= 1 ? 3 - UserTime : 0;
        }
    }
    public bool ShowRestTime
    {
        get
        {
            return !IsVIP;
        }
    }
    public bool IsVIP
    {
        get
        {
            // With no signed-in user the account counts as not VIP.
            if (UserAccountHelper.DefaultAccount.User != null)
            {
                return UserAccountHelper.DefaultAccount.User.IsVIP;
            }
            return false;
        }
    }

    public bool CanConvert
    {
        get
        {
            // False only for a non-VIP user with no free conversions left; a VIP user can always
            // convert.
            if (RestTime <= 0 && IsVIP == false)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// 转换次数
    /// </summary>
    public int UserTime
    {
        get
        {
            return useTime;
        }
        set
        {
            // Acts only on a real change. It refreshes RestTime bindings and stores the new count
            // as text under the key "useTime" in the current environment's local data.
            if (value != this.useTime)
            {
                useTime = value;
                RaisePropertyChanged("RestTime");
                LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("useTime", useTime.ToString());
            }
        }
    }

    /// <summary>
    /// 播放器控件可见
    /// </summary>
    public bool PlayerVisible
    {
        get => !string.IsNullOrEmpty(this.PlayVideoSource);
    }

    Visibility loadingVisibility;
    public Visibility LoadingVisibility
    {
        get => this.loadingVisibility;
        set
        {
            this.Set(() => this.LoadingVisibility, ref loadingVisibility, value, true);
            RaisePropertyChanged("LoadingVisibility");
        }
    }

    /// <summary>
    /// One output device serves the page's whole lifetime, and PlayAudio initialises it again with
    /// each new reader.
    /// </summary>
    private WaveOutEvent _waveOutEvent = new WaveOutEvent();

    /// <summary>
    /// 导出自定义文件夹绝对路径
    /// </summary>
    string exportCustomPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
    /// <summary>
    /// 导出到原文件夹
    /// </summary>
    bool isExportOrginal = true;

    /// <summary>
    /// No command is given a CanExecute check, so RelayCommand reports every one as always
    /// executable.
    /// </summary>
    public AudioConvertPageViewModel()
    {
        this.PlayAudioCommand = new RelayCommand(PlayAudio);
        this.PauseAudioCommand = new RelayCommand(PauseAudio);
        this.AddAudioCommand = new RelayCommand(AddAudio);
        this.ClearAudioListCommand = new RelayCommand(ClearAudioList);
        this.ConvertAudioCommand = new RelayCommand(ConvertAudio);
        this.RemoveAudioCommand = new RelayCommand(RemoveAudio);
        this.ChangedExportCommand = new RelayCommand(ChangeExportPath);
        this.OpenFolderCommand = new RelayCommand(OpenFolder);
    }

    /// <summary>
    /// 添加音频文件
    /// </summary>
    private void AddAudio()
    {
        // Multiselect lets several files be probed in one batch. The title comes from the
        // application resources and the filter from the project resources.
        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = Application.Current.FindResource("IndexPage_ButtonSelectionFileTitle")?.ToString(),
            Filter = AudioClips.DeskTop.NF.Properties.Resources.OpenAudioFileType,
            RestoreDirectory = true,
            Multiselect = true
        };
        if (openFileDialog.ShowDialog().GetValueOrDefault())
        {
            // SetSourceAsync is async void, so AddAudio returns before probing finishes.
            SetSourceAsync(openFileDialog.FileNames);
        }
    }

    /// <summary>
    /// 异步设置音频源
    /// </summary>
    /// <param name="sourceFiles"></param>
    public async void SetSourceAsync(string[] sourceFiles)
    {
        // The loading indicator stays visible for the whole batch and is collapsed after the loop
        // ends.
        LoadingVisibility = Visibility.Visible;
        await Task.Run(() =>
        {
            foreach (string sourceFile in sourceFiles)
            {
                // A null result is skipped, so such a file never shows up in the list.
                AudioInfo? info = RunProcess.GetAudioInfo(sourceFile);
                if (info != null)
                {
                    // The collection is bound to the UI, so each add is marshalled to the
                    // dispatcher while probing stays on the worker thread.
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        AudioInfos.Add(info);
                    });
                }
            }
            LoadingVisibility = Visibility.Collapsed;
        });
    }

    /// <summary>
    /// 清空音频列表
    /// </summary>
    private void ClearAudioList()
    {
        // Playback is stopped and the reader closed along with the list, so no file keeps playing
        // or stays open.
        AudioInfos?.Clear();
        this._waveOutEvent?.Stop();
        AudioReader?.Close();
    }

    /// <summary>
    /// 播放音频
    /// </summary>
    private void PlayAudio()
    {
        // Does nothing when no item is selected.
        if (SelectedAudioInfo != null)
        {
            // With the device stopped, a fresh reader is opened for the selected file and bound to
            // the device before playing.
            if (this._waveOutEvent.PlaybackState == PlaybackState.Stopped)
            {
                AudioReader?.Close();
                this.AudioReader = new AudioFileReader(SelectedAudioInfo.FilePath);
                this._waveOutEvent.Init(AudioReader);
                this._waveOutEvent.Stop();
                this._waveOutEvent.Play();
            }
            else
            {
                // When the device is not stopped, an earlier play has already set AudioReader. For
                // the same file, pressing play again stops it; for another file, the device
                // switches to the new selection.
                if (AudioReader.FileName == SelectedAudioInfo.FilePath)
                {
                    this._waveOutEvent.Stop();
                }
                else
                {
                    // The device is stopped before its reader is closed, and Init opens it again.
                    _waveOutEvent?.Dispose();
                    AudioReader?.Close();
                    this.AudioReader = new AudioFileReader(SelectedAudioInfo.FilePath);
                    this._waveOutEvent.Init(AudioReader);
                    this._waveOutEvent.Stop();
                    this._waveOutEvent.Play();
                }
            }
        }
    }

    /// <summary>
    /// 暂停音频
    /// </summary>
    private void PauseAudio()
    {
    }

    /// <summary>
    /// 打开音频所在文件夹
    /// </summary>
    private void OpenFolder()
    {
        // "/select," opens Explorer with the file highlighted. The quotes keep paths with spaces
        // intact. Nothing happens when no file is selected.
        if (SelectedAudioInfo != null)
        {
            Process.Start("Explorer.exe", "/select,\"" + SelectedAudioInfo.FilePath + "\"");
        }
    }

    /// <summary>
    /// 移除音频
    /// </summary>
    public void RemoveAudio()
    {
        // Stops any preview, whichever file it was playing, not only the removed one.
        if (SelectedAudioInfo != null)
        {
            this.AudioInfos.Remove(SelectedAudioInfo);
            this._waveOutEvent?.Stop();
            this.AudioReader?.Close();
        }
    }

    /// <summary>
    /// 修改导出路径类型
    /// </summary>
    public void ChangeExportPath()
    {
        // Cancelling the dialog keeps the previous ExportCustomPath.
        FolderBrowserDialog fbd = new FolderBrowserDialog();
        if (fbd.ShowDialog() == DialogResult.OK)
        {
            this.ExportCustomPath = fbd.SelectedPath;
        }
    }

    /// <summary>
    /// 格式转换
    /// </summary>
    private void ConvertAudio()
    {
        // An empty list does nothing.
        if (AudioInfos.Count > 0)
        {
            // The check covers the whole batch at once. With Remain 2 and three files, a non-VIP
            // user gets the purchase view and nothing is converted.
            if (SimpleIoc.Default.GetInstance<ConfigViewModel>().Remain >= AudioInfos.Count || SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
            {
                // The command returns at once. Progress then arrives through each item's Process
                // and StateInFFmpeg.
                Task.Run(delegate
                {
                    // A copy of the list, so files added or removed meanwhile do not stop the batch.
                    foreach (AudioInfo audio in AudioInfos.ToList())
                    {
                        // This handler reports progress for this file only; RunProcess.Action is
                        // set back to null after each file, so handlers never pile up.
                        // AudioDuration must parse with TimeSpan.Parse: 30 s done of "00:02:00"
                        // gives 25.
                        RunProcess.Action += delegate (TimeSpan item)
                        {
                            audio.Process = Math.Round(item.TotalSeconds / TimeSpan.Parse(audio.AudioDuration).TotalSeconds * 100.0, 0);
                        };
                        string filePure = Path.GetFileNameWithoutExtension(audio.FilePath);
                        var n = 1;
                        var fileExtension = "." + audio.ConvertAudioFormat.Description;
                        string fileName = string.Format("{0}{1}", filePure, fileExtension);
                        // The output goes next to the source by default, otherwise to the custom
                        // folder, which starts as the Desktop.
                        var folderOrginal = IsExportOrginal ? Path.GetDirectoryName(audio.FilePath) : ExportCustomPath;
                        string filePath = Path.Combine(folderOrginal, filePure + fileExtension);
                        // Prevents overwriting: if "song.mp3" exists, "song(1).mp3", then
                        // "song(2).mp3" and so on are tried until a name is free.
                        while (File.Exists(filePath))
                        {
                            fileName = string.Format("{0}({1}){2}", filePure, n, fileExtension);
                            filePath = Path.Combine(folderOrginal, fileName);
                            ++n;
                        }
                        // When the user chose nothing, falls back to the target format's first
                        // codec and the source's own sample rate.
                        string decodeFormat = audio.ConvertAudioDecodeFormat ?? audio.ConvertAudioFormat.ValidFormats[0].Name;
                        string sampleFormat = audio.ConvertAudioSampleRate ?? audio.AudioSampleRate;
                        audio.StateInFFmpeg = AudioInfo.VideoStateInFFmpeg.Executing;
                        // FFmpeg receives the container (-f), the codec (-acodec), two output
                        // channels (-ac 2) and the sample rate (-ar). Both paths are quoted so
                        // that spaces survive.
                        if (RunProcess.RunFFmpegProcess("-i \"" + audio.FilePath + "\" -f " + audio.ConvertAudioFormat.Description + " -acodec " + decodeFormat + " -ac 2 -ar " + sampleFormat + " \"" + filePath + "\"", filePath))
                        {
                            // Only successes count: the used total rises, the state becomes
                            // Executed, Explorer opens with the new file selected, and an
                            // analytics event is sent.
                            ConfigViewModel.Instance.UsedCount++;
                            audio.StateInFFmpeg = AudioInfo.VideoStateInFFmpeg.Executed;
                            Process.Start("Explorer.exe", "/select,\"" + filePath + "\"");
                            AnalysisServices.SendDataBuriedPoint("伴奏提取成功");
                        }
                        else
                        {
                            // On failure the item's flags go back to showing it as not converted.
                            audio.StateInFFmpeg = AudioInfo.VideoStateInFFmpeg.Noting;
                        }
                        RunProcess.Action = null;
                    }
                });
            }
            else
            {
                UserAccountHelper.DefaultAccount.ShowPurchaseView();
            }
        }
    }

    /// <summary>
    /// Cleanup方法 在View关闭后使用 用于清除过渡进行的服务
    /// </summary>
    public override void Cleanup()
    {
        // The index page calls this before navigating here, so the page reopens with an empty list
        // and no preview running.
        base.Cleanup();
        AudioInfos?.Clear();
        // Dispose stops the device and frees it; PlayAudio's Init opens it again.
        this._waveOutEvent?.Dispose();
        AudioReader?.Close();
    }
}
