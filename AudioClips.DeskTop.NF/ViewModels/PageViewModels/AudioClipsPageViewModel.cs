/*
 * Backs the clipping page: it holds an AudioObject loaded from a chosen file, plays it for
 * audition and writes the selected range to a target file. SetSourceAsync builds the AudioObject
 * on a worker thread and warns about very large files. AudioClipsCommandAsync fades the selection,
 * then cuts it straight to the target when volume is 100 and speed is 1, or else cuts it to a temp
 * file and runs FFmpeg to apply volume and tempo. Cleanup cancels the token source.
 */
using AudioClips.Desktop.Enums;
using AudioClips.DeskTop.NF.Help;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GoogleAnalysis.Shared;
using NAudioService.Shared.Models;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace AudioClips.DeskTop.NF.ViewModels.PageViewModels
{
    /// <summary>
    /// 剪辑页面 ViewModel
    /// </summary>
    public class AudioClipsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// 音频数据模型
        /// </summary>
        private AudioObject _sourceAudio;

        /// <summary>
        /// 剪辑起始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 剪辑结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 剪辑试听命令
        /// </summary>
        public RelayCommand AuditionAudioCommand { get; private set; }

        /// <summary>
        /// 音频数据模型
        /// </summary>
        public AudioObject SourceAudio
        {
            get => _sourceAudio;
            set
            {
                _sourceAudio = value;
                RaisePropertyChanged(nameof(SourceAudio));
            }
        }

        #region 取消任务
        private CancellationTokenSource cts = new CancellationTokenSource();

        #endregion 取消任务

        /// <summary>
        /// 音频颜色设置
        /// </summary>
        private (Color waveColor, Color backgroundColor) ColorItems = (Color.FromArgb(255, 170, 0, 255), Color.FromArgb(255, 0x6a, 0x1b, 0x9a));

        /// <summary>
        /// 大文件提示仅显示一次
        /// </summary>
        private static bool _largeFileTip = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AudioClipsPageViewModel()
        {
            AuditionAudioCommand = new RelayCommand(AuditionAudio);
        }

        /// <summary>
        /// 音频试听命令
        /// </summary>
        private void AuditionAudio()
        {
            AnalysisServices.SendDataBuriedPoint("剪辑-试听");
            // Needs a source to have been set, as SourceAudio is used without a null check; Stop
            // comes first so each audition starts from a stopped state.
            SourceAudio.Stop();
            SourceAudio.Play();
        }

        /// <summary>
        /// 音频文件打开完成回调
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">是否完成</param>
        private void SourceAudio_OpenFinished(object sender, bool e)
        {
            RaisePropertyChanged(nameof(SourceAudio));
        }

        public async Task<bool> AudioClipsCommandAsync(string targetPath)
        {
            // The cut and any FFmpeg run happen on a pool thread, and the returned bool reports
            // whether the target file was written.
            return await Task.Run(() =>
            {
                // The fade is applied to the selection before either cutting path, so both outputs
                // include it.
                SourceAudio.AudioFade(SourceAudio.SelectionInterval);
                // 如果音量为100，播放速度为1，直接NAduio剪切就好，不需要其它的操作； 
                if (SourceAudio.PlayVolume == 100 && SourceAudio.PlaySpeed == 1)
                {
                    return SourceAudio.AudioCut(targetPath, SourceAudio.SelectionInterval);
                }
                else
                {
                    // Analytics points are sent only for the settings that were actually changed.
                    if (SourceAudio.PlayVolume != 100)
                        AnalysisServices.SendDataBuriedPoint("剪辑-音量");
                    if (SourceAudio.PlaySpeed != 1)
                        AnalysisServices.SendDataBuriedPoint("剪辑-速度");

                    // For a target D:\out\song.mp3 the intermediate file is
                    // %TEMP%\AudioClips\song.mp3, in the folder MainWindowViewModel empties on
                    // load. Because && short-circuits, FFmpeg does not run when the cut fails.
                    string tempSource = Path.Combine(Path.GetTempPath(), "AudioClips\\" + Path.GetFileName(targetPath));
                    // 1、剪切
                    var clipsResult = SourceAudio.AudioCut(tempSource, SourceAudio.SelectionInterval);
                    // 2、转换调整音量大小/音频播放速度
                    return clipsResult && AdjustVolumeSpeed(tempSource, targetPath);
                }
            });
        }

        /// <summary>
        /// FFmpeg转换音量/音频播放速度
        /// </summary>
        /// <param name="sourcePath">输入文件路径</param>
        /// <param name="outPath">输出文件路径</param>
        /// <returns>是否转码成功</returns>
        private bool AdjustVolumeSpeed(string sourcePath, string outPath)
        {
            // Invariant formatting keeps a '.' decimal separator whatever the current culture;
            // PlayVolume 50 and PlaySpeed 1.5 give "volume = 0.5,atempo = 1.5". The -y flag
            // overwrites an existing output file.
            var parm = FormattableString.Invariant($"-i \"{sourcePath}\" -filter:a \"volume = {SourceAudio.PlayVolume / 100f},atempo = {SourceAudio.PlaySpeed}\" \"{outPath}\" -y");
            // 调用FFmpeg进行文件转换
            return RunProcess.RunFFmpegProcess(parm, outPath);
        }

        /// <summary>
        /// 设置音源
        /// </summary>
        /// <param name="path">音源地址</param>
        public async void SetSourceAsync(string path)
        {
            await Task.Run(() =>
            {
                // 500 * 1024 * 1024 is 524,288,000 bytes. The flag is static, so the tip is shown
                // at most once per process across all instances, and the file is still loaded
                // afterwards.
                if (_largeFileTip && new FileInfo(path).Length > 500 * 1024 * 1024)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<(string, OperationType, object)>(("MainWindow", OperationType.MsgWindow, Application.Current.FindResource("SourceFileIsTooLarge")));
                    _largeFileTip = false;
                }
                // Assigned on the worker thread, so the SourceAudio change notification is raised
                // from there.
                SourceAudio = new AudioObject(path) { PenColor = ColorItems.waveColor, BackgroundColor = ColorItems.backgroundColor };
            });
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Called from MainWindowViewModel.GoBackButtonClicked when the user navigates back
            // from a page other than the settings page.
            cts.Cancel();
        }
    }
}
