/*
 * Wraps one AudioObject for a bound control. The constructor stores it without notifying, and a
 * later assignment to Audio raises "Audio" so bindings re-read it.
 */
using GalaSoft.MvvmLight;
using NAudioService.Shared.Models; 

namespace AudioClips.DeskTop.NF.ViewModels.ControlViewModels;

/// <summary>
/// 音频控件视图模型
/// </summary>
public class AudioControlViewModel : ViewModelBase
{
    AudioObject _audio;

    /// <summary>
    /// 音频模型
    /// </summary>
    public AudioObject Audio
    {
        get => _audio;
        set
        {
            _audio = value;
            RaisePropertyChanged("Audio");
        }
    }

    public AudioControlViewModel(AudioObject audioObject)
    {
        _audio = audioObject;
    }
}
