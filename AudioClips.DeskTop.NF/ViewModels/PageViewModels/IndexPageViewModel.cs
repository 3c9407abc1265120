/*
 * Connects the start page to the clip, merge and convert pages. Each navigation method first runs
 * the target view model's Cleanup, then navigates by page key. The drop handlers pass dropped
 * paths straight to the matching view model's SetSourceAsync.
 */
using AudioClips.Desktop.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace AudioClips.DeskTop.NF.ViewModels.PageViewModels;

/// <summary>
/// 音频提取器与格式转换器页面视图模型
/// </summary>
public class IndexPageViewModel : ViewModelBase
{
    /// <summary>
    /// 左按钮点击时命令
    /// </summary>
    public RelayCommand LeftButtonClickedCommand { get; private set; }

    /// <summary>
    /// 右按钮点击时命令
    /// </summary>
    public RelayCommand RightButtonClickedCommand { get; private set; }

    /// <summary>
    /// 导航服务
    /// </summary>
    IFrameNavigationService _navigationService;

    /// <summary>
    /// 音频剪辑页面视图模型
    /// </summary>
    AudioClipsPageViewModel _audioClipsPageViewModel;

    /// <summary>
    /// 音频合并器页面视图模型
    /// </summary>
    AudioMergePageViewModel _audioMergePageViewModel;

    /// <summary>
    /// 音频格式转换器页面视图模型
    /// </summary>
    AudioConvertPageViewModel _audioConvertPageViewModel;
    /// <summary>
    /// All four dependencies are injected and kept. The same page view model instances receive both
    /// the Cleanup calls and the dropped files.
    /// </summary>
    public IndexPageViewModel(IFrameNavigationService navigationService, AudioClipsPageViewModel audioClipsPage, AudioMergePageViewModel audioMergePage, AudioConvertPageViewModel audioConvertPage)
    {

        _navigationService = navigationService;
        _audioClipsPageViewModel = audioClipsPage;
        _audioMergePageViewModel = audioMergePage;
        _audioConvertPageViewModel = audioConvertPage;
        // Only the left and right buttons get commands; AudioConvertClicked and the drop handlers
        // are plain public methods.
        LeftButtonClickedCommand = new RelayCommand(LeftButtonClicked);
        RightButtonClickedCommand = new RelayCommand(RightButtonClicked);
    }

    /// <summary>
    /// 左按钮点击事件
    /// </summary>
    public void LeftButtonClicked()
    {
        _audioClipsPageViewModel.Cleanup();
        _navigationService.NavigateTo("AudioClipsPage");
    }

    /// <summary>
    /// 右按钮点击事件
    /// </summary>
    public void RightButtonClicked()
    {
        _audioMergePageViewModel.Cleanup();
        _navigationService.NavigateTo("AudioMergePage");
    }

    /// <summary>
    /// 音频格式转换按钮点击事件
    /// </summary>
    public void AudioConvertClicked()
    {
        _audioConvertPageViewModel.Cleanup();
        _navigationService.NavigateTo("AudioConvertPage");
    }

    /// <summary>
    /// 左按钮拖入文件事件
    /// </summary>
    /// <param name="sourceFilePath"></param>
    public void LeftButtonFileDropEvent(string sourceFilePath)
    {
        // Receives a single path, unlike the other two drop handlers.
        _audioClipsPageViewModel.SetSourceAsync(sourceFilePath);
    }

    /// <summary>
    /// 右按钮拖入文件事件
    /// </summary>
    /// <param name="sourceFilePaths"></param>
    public void RightButtonFileDropEvent(params string[] sourceFilePaths)
    {
        // The returned task is not awaited, so this returns while files are still loading. The
        // merge page stops adding at five clips.
        _audioMergePageViewModel.SetSourceAsync(sourceFilePaths);
    }

    public void AudioConvertDropEvent(params string[] sourceFilePaths)
    {
        // SetSourceAsync there is async void, so probing continues in the background after this
        // returns.
        _audioConvertPageViewModel.SetSourceAsync(sourceFilePaths);
    }
}
