/*
 * Defines the data behind the format converter. AudioFormat is a target container together with
 * the codecs it accepts, and AudioInfo holds one source file's details plus the user's conversion
 * choices. AudioInfo raises change notifications for Process, the two conversion override strings
 * and the three state flags. Its other properties are plain auto-properties that raise nothing.
 * Creating an AudioInfo requires a running WPF application whose resources hold the format list.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace AudioClips.DeskTop.NF.Models;

/// <summary>
/// 支持的音频格式
/// </summary>
public class AudioFormat
{
    /// <summary>
    /// 格式描述
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 格式名称
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 有效格式列表
    /// </summary>
    public AudioCodeFormat[] ValidFormats { get; set; }
}

/// <summary>
/// 音频解码数据
/// </summary>
public class AudioCodeFormat
{
    /// <summary>
    /// 格式描述
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 格式名称
    /// </summary>
    public string Name { get; set; }
}

/// <summary>
/// 音频信息
/// </summary>
public class AudioInfo : INotifyPropertyChanged
{
    /// <summary>
    /// 属性改变通知
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;


    /// <summary>
    /// Public, so code outside the class can raise notifications as well. With no subscribers the
    /// null-conditional call does nothing.
    /// </summary>
    public void RaisePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// 音频文件绝对路径
    /// </summary>
    public string FilePath { get; set; }

    /// <summary>
    /// 音频文件名称
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// 音频文件大小
    /// </summary>
    public string FileSize { get; set; }

    /// <summary>
    /// 文件拓展名
    /// </summary>
    public string FileExtension { get; set; }

    /// <summary>
    /// 音频时长
    /// </summary>
    public string AudioDuration { get; set; }

    /// <summary>
    /// 音频比特率
    /// </summary>
    public string AudioBitRate { get; set; }

    /// <summary>
    /// 音频采样率
    /// </summary>
    public string AudioSampleRate { get; set; }

    /// <summary>
    /// Percentage of the running conversion. The convert page writes whole numbers, for example 25
    /// when 30 s of a 120 s file are done.
    /// </summary>
    double process = 0;
    /// <summary>
    /// 执行过程
    /// </summary>
    public double Process
    {
        get => process;
        set
        {
            process = value;
            RaisePropertyChanged("Process");
        }
    }

    /// <summary>
    /// Unlike Process and the override strings, this property's setter raises no change
    /// notification.
    /// </summary>
    AudioFormat audioFormat;
    /// <summary>
    /// 转换音频格式
    /// </summary>
    public AudioFormat ConvertAudioFormat
    {
        get => audioFormat;
        set
        {
            audioFormat = value;
        }
    }

    /// <summary>
    /// 音频解码格式
    /// </summary>
    public string AudioDecodeFormat { get; set; }

    /// <summary>
    /// Null means no override, and the converter then uses the first codec in
    /// ConvertAudioFormat.ValidFormats.
    /// </summary>
    string? convertAudioDecodeFormat;
    /// <summary>
    /// 转换音频解码格式
    /// </summary>
    public string? ConvertAudioDecodeFormat
    {
        get => this.convertAudioDecodeFormat;
        set
        {
            convertAudioDecodeFormat = value;
            RaisePropertyChanged("ConvertAudioDecodeFormat");
        }
    }

    /// <summary>
    /// Null means no override, and the converter then keeps the source's AudioSampleRate.
    /// </summary>
    string? convertAudioSampleRate;
    /// <summary>
    /// 转换音频采样率
    /// </summary>
    public string? ConvertAudioSampleRate
    {
        get => this.convertAudioSampleRate;
        set
        {
            convertAudioSampleRate = value;
            RaisePropertyChanged("ConvertAudioSampleRate");
        }
    }
    /// <summary>
    /// 是否转换音频
    /// </summary>
    public bool IsConvertAudio { get; set; } = true;

    /// <summary>
    /// The default target is element 0 of the array resource "allAudioFormat". If
    /// Application.Current is null or the resource is missing, this throws a
    /// NullReferenceException.
    /// </summary>
    public AudioInfo()
    {
        this.audioFormat = (AudioFormat)((Array)Application.Current.Resources["allAudioFormat"]!).GetValue(0);
    }

    /// <summary>
    /// Lifecycle of a conversion: Executing while FFmpeg runs, Executed on success, and back to
    /// Noting on failure.
    /// </summary>
    public enum VideoStateInFFmpeg
    {
        Noting,
        Executing,
        Executed,
    }

    VideoStateInFFmpeg stateInFFmpeg;
    public VideoStateInFFmpeg StateInFFmpeg
    {
        get => stateInFFmpeg;
        set
        {
            // Raises changes for the three derived flags so that bindings on them re-read after
            // every state change. No notification is raised for StateInFFmpeg itself.
            stateInFFmpeg = value;
            RaisePropertyChanged("IsNotingStateInFFmpeg");
            RaisePropertyChanged("IsExecutingInFFmpeg");
            RaisePropertyChanged("IsExecutedInFFmpeg");
        }
    }

    public bool IsNotingStateInFFmpeg
    {
        get => this.StateInFFmpeg == VideoStateInFFmpeg.Noting;
    }

    public bool IsExecutingInFFmpeg
    {
        get => this.StateInFFmpeg == VideoStateInFFmpeg.Executing;
    }

    public bool IsExecutedInFFmpeg
    {
        get => this.StateInFFmpeg == VideoStateInFFmpeg.Executed;
    }
}
