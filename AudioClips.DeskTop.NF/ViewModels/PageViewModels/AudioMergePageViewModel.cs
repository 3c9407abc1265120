/*
 * Backs the audio merge page, whose clip list ends in one null entry. The constructor and Cleanup
 * add that entry, and new clips are inserted just before it, so code walking the list can stop at
 * the first null. Dropped or selected files become AudioObjects on a worker thread, and adding
 * stops once the list holds six entries. Preview plays the clips in order on a separate thread,
 * starting each next clip from the previous clip's play-status event through a shared enumerator.
 * The async merge cuts each clip to its selection, applies volume and speed through FFmpeg into
 * temporary files, then combines those files into the target.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AudioClips.Desktop.Enums;
using AudioClips.DeskTop.NF.Help;
using GoogleAnalysis.Shared;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NAudioService.Shared.Models;
using NAudioService.Shared.Enums;
using NAudioService.Shared.Services;

namespace AudioClips.DeskTop.NF.ViewModels.PageViewModels
{
    /// <summary>
    /// 音频合并器页面视图模型
    /// </summary>
    public class AudioMergePageViewModel : ViewModelBase
    {
        /// <summary>
        /// 试听播放列表
        /// </summary>
        private IEnumerator<AudioObject> _audioPlayList;

        /// <summary>
        /// 试听播放线程
        /// </summary>
        private Thread _audioPlayThread;

        /// <summary>
        /// 是否提示大文件
        /// </summary>
        private static bool _largeFileTip = true;

        /// <summary>
        /// 集合改变触发时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AudioObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raises a change for the collection property itself on every add, insert, remove or
            // clear, so bindings that read the property as a whole re-evaluate.
            RaisePropertyChanged("AudioObservableCollection");
        }


        /// <summary>
        /// Item1 is the pen colour and Item2 the background colour, and every AudioObject created
        /// on this page gets both.
        /// </summary>
        private ValueTuple<System.Drawing.Color, System.Drawing.Color> ColorItems = new ValueTuple<System.Drawing.Color, System.Drawing.Color>(System.Drawing.Color.FromArgb(255, 0, 191, 165), System.Drawing.Color.FromArgb(255, 0, 103, 91));

        /// <summary>
        /// 音频文件集合
        /// </summary>
        public ObservableCollection<AudioObject> AudioObservableCollection { get; set; } = new ObservableCollection<AudioObject>();

        /// <summary>
        /// 试听按钮点击时命令
        /// </summary>
        public RelayCommand AuditionButtonClickedCommand { get; private set; }

        /// <summary>
        /// 项目关闭按钮点击时命令
        /// </summary>
        public RelayCommand<AudioObject> ItemCloseButtonClickedCommand { get; private set; }

        /// <summary>
        /// 选择文件按钮点击时命令
        /// </summary>
        public RelayCommand SelectionFileButtonClickedCommand { get; private set; }

        /// <summary>
        /// Cancelled in Cleanup.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        public AudioMergePageViewModel()
        {
            ItemCloseButtonClickedCommand = new RelayCommand<AudioObject>(ItemCloseButtonClicked);
            AuditionButtonClickedCommand = new RelayCommand(AuditionButtonClicked);
            SelectionFileButtonClickedCommand = new RelayCommand(SelectionFileButtonClicked);
            AudioObservableCollection.CollectionChanged += AudioObservableCollection_CollectionChanged;
            // The handler is subscribed first, so adding this initial null end marker already
            // raises a notification.
            AudioObservableCollection.Add(null);
        }

        /// <summary>
        /// 合并命令
        /// </summary>
        public bool AudioMergeCommand(string targetPath)
        {
            // Synchronous variant: passes a snapshot of the whole collection straight to Combine,
            // without the cut and volume/speed steps of the async version.
            var AudioObjects = AudioObservableCollection.ToArray();
            return AudioProcessService.Combine(AudioObjects, targetPath, null);
        }

        /// <summary>
        /// 异步合并命令
        /// </summary>
        public async Task<bool> AudioMergeCommandAsync(string targetPath)
        {
            var task = Task.Run(() =>
             {
                 ObservableCollection<AudioObject> AudioObjects = new ObservableCollection<AudioObject>();
                 // Walks the live collection from the worker thread and stops at the first null,
                 // normally the end marker, so only real clips are processed.
                 foreach (var audioObject in AudioObservableCollection)
                 {
                     if (audioObject == null)
                         break;
                     // The temp file takes the target's extension, so every intermediate already
                     // has the output format. Each name is a new GUID, so no two files share a path.
                     var tempCutPath = Path.Combine(Path.GetTempPath(), "AudioClips\\" + Guid.NewGuid().ToString("N") + Path.GetExtension(targetPath));
                     // Cuts the clip to its SelectionInterval before volume and speed are applied.
                     audioObject.AudioCut(tempCutPath, audioObject.SelectionInterval);
                     var tempAdjustPath = Path.Combine(Path.GetTempPath(), "AudioClips\\" + Guid.NewGuid().ToString("N") + Path.GetExtension(targetPath));
                     // A clip whose FFmpeg step fails is left out of the merge without any error.
                     // The result reports only AudioCombine's outcome.
                     if (AdjustVolumeSpeed(tempCutPath, audioObject, tempAdjustPath))
                     {
                         // The fades and SelectionInterval of the source clip are copied onto the
                         // AudioObject for the adjusted file.
                         AudioObjects.Add(new AudioObject(tempAdjustPath)
                         {
                             PenColor = ColorItems.Item1,
                             BackgroundColor = ColorItems.Item2,
                             FadeInMilliseconds = audioObject.FadeInMilliseconds,
                             FadeOutMilliseconds = audioObject.FadeOutMilliseconds,
                             SelectionInterval = audioObject.SelectionInterval,
                         });
                     }
                 }
                 return AudioProcessService.AudioCombine(AudioObjects.ToArray(), targetPath, null);
             });
            return await task;
        }

        /// <summary>
        /// 调整音量速度
        /// </summary>
        /// <param name="inputPath">输入路径</param>
        /// <param name="audioObject"></param>
        /// <param name="outPath">输出路径</param>
        /// <returns></returns>
        private bool AdjustVolumeSpeed(string inputPath, AudioObject audioObject, string outPath)
        {
            // Invariant formatting keeps '.' as the decimal point in any UI culture: PlayVolume
            // 150 gives "volume = 1.5", and PlaySpeed 1.25 gives "atempo = 1.25". -y overwrites an
            // existing output, and the method returns FFmpeg's success flag.
            return RunProcess.RunFFmpegProcess(FormattableString.Invariant($"-i \"{inputPath}\" -filter:a \"volume = {audioObject.PlayVolume / 100f},atempo = {audioObject.PlaySpeed}\" \"{outPath}\" -y"), outPath);
        }

        /// <summary>
        /// ViewModel的清除方法，在View关闭后使用，用于清除垃圾对象等操作
        /// </summary>
        public override void Cleanup()
        {
            // Resets the page so the list holds only the end marker again; base.Cleanup runs last.
            cts.Cancel();
            AudioObservableCollection?.Clear();
            AudioObservableCollection.Add(null);
            base.Cleanup();
        }

        /// <summary>
        /// 异步添加音频文件
        /// </summary>
        /// <param name="sourceFiles"></param>
        public async Task SetSourceAsync(string[] sourceFiles)
        {
            await Task.Run(() =>
            {
                foreach (string sourceFile in sourceFiles)
                {
                    // Six entries means five clips plus the end marker. The tip is sent once and
                    // the remaining files are dropped: with four clips and three new files, only
                    // the first new one is added.
                    if (AudioObservableCollection.Count == 6)
                    {
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            Messenger.Default.Send(new ValueTuple<string, OperationType, object>("AudioMergePage", OperationType.MsgWindow, Application.Current.FindResource("File_MaxCountTip")));
                        });
                        break;
                    }
                    AudioObject ao;
                    try
                    {
                        // The threshold is 524,288,000 bytes. The flag is static, so the warning
                        // reaches the main window only once per process across all instances, and
                        // the large file is still added.
                        if (_largeFileTip && new FileInfo(sourceFile).Length > 500 * 1024 * 1024)
                        {
                            Messenger.Default.Send(new ValueTuple<string, OperationType, object>("MainWindow", OperationType.MsgWindow, Application.Current.FindResource("SourceFileIsTooLarge")));
                            _largeFileTip = false;
                        }
                        ao = new AudioObject(sourceFile)
                        {
                            PenColor = ColorItems.Item1,
                            BackgroundColor = ColorItems.Item2
                        };
                    }
                    catch (Exception)
                    {
                        // A missing, locked or unreadable file is skipped; the rest are added.
                        continue;
                    }
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        // Inserting at Count - 1 keeps the end marker last. It runs on the
                        // dispatcher because the collection is bound.
                        AudioObservableCollection.Insert(AudioObservableCollection.Count - 1, ao);
                    });
                }
            });
        }

        /// <summary>
        /// 试听按钮点击事件
        /// </summary>
        private void AuditionButtonClicked()
        {
            // After the analytics event, any earlier preview is torn down: its thread aborted, its
            // enumerator disposed and every clip stopped, with the null marker passed over by ?.
            AnalysisServices.SendDataBuriedPoint("合并-试听");
            _audioPlayThread?.Abort();
            _audioPlayList?.Dispose();
            foreach (AudioObject audioItem in AudioObservableCollection.ToArray())
            {
                audioItem?.Stop();
            }

            _audioPlayThread = new Thread((ThreadStart)delegate
            {
                // Only the first clip is started here. Each later clip is started by the status
                // handler when the previous one leaves the Play state. The preview walks a copy of
                // the list, so adding or removing a clip meanwhile does not break it.
                _audioPlayList = AudioObservableCollection.ToList().GetEnumerator();
                if (_audioPlayList.MoveNext() && _audioPlayList.Current != null)
                {
                    _audioPlayList.Current.CurrentTime = _audioPlayList.Current.SelectionInterval.Item1;
                    // Removing before adding leaves exactly one subscription even when the same
                    // clip is previewed again.
                    _audioPlayList.Current.PlayStatusChangedEventHandler -= Current_PlayStatusChangedEventHandler;
                    _audioPlayList.Current.PlayStatusChangedEventHandler += Current_PlayStatusChangedEventHandler;
                    _audioPlayList.Current.Play();
                }
            });
            _audioPlayThread.Start();
        }

        private void Current_PlayStatusChangedEventHandler(object sender, NAudioService.Shared.Enums.PlayStatus e)
        {
            // Any status other than Play ends the current clip and starts the next one at its
            // selection start. The chain stops at the end of the list or at the null marker.
            if (e != NAudioService.Shared.Enums.PlayStatus.Play)
            {
                AudioObject current = _audioPlayList?.Current;
                if (current != null && _audioPlayList.MoveNext() && _audioPlayList.Current != null)
                {
                    _audioPlayList.Current.CurrentTime = _audioPlayList.Current.SelectionInterval.Item1;
                    _audioPlayList.Current.PlayStatusChangedEventHandler -= Current_PlayStatusChangedEventHandler;
                    _audioPlayList.Current.PlayStatusChangedEventHandler += Current_PlayStatusChangedEventHandler;
                    _audioPlayList.Current.Play();
                }
            }

        }

        /// <summary>
        /// 项目关闭按钮点击时调用
        /// </summary>
        /// <param name="audioObject"></param>
        private void ItemCloseButtonClicked(AudioObject audioObject)
        {
            // A null argument is ignored, so this command cannot remove the end marker.
            if (audioObject != null)
            {
                AudioObservableCollection.Remove(audioObject);
            }
        }

        /// <summary>
        /// 选择文件按钮点击时调用
        /// </summary>
        private void SelectionFileButtonClicked()
        {
            // Only sends a request: the receiver of the "AudioMergePage" token shows the
            // multi-select dialog and supplies the files.
            Messenger.Default.Send(new ValueTuple<string, OperationType, object>("AudioMergePage", OperationType.SelectionFile_Multiselect, null));
        }
    }
}
