/*
 * Displays one AudioObject taken from DataContext and lets the user pick a playback range within
 * it, measured in TimeSpan ticks. When a new AudioObject arrives, the range bounds are set from
 * the clip's total time, and its waveform image is loaded as the slider background. StartValue and
 * EndValue hold the selection, and each change is pushed through SelectionInterval to the clip;
 * CurrentValue reads and writes the clip's position, clamped to that range. The buttons nudge the
 * bounds and toggle play and pause, while the constructor's loop keeps playback inside the
 * selection. The text box handlers limit typing to digits and one decimal point.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AudioClips.Desktop.Handlers;
using AudioClips.DeskTop.NF.Properties;
using NAudioService.Shared.Enums;
using NAudioService.Shared.Models;
using Point = System.Windows.Point;
using System.Threading.Tasks;
using Common.ControlLibrary.UserControls;

namespace AudioClips.Desktop.Views.Controls
{
    /// <summary>
    /// AudioControl.xaml 的交互逻辑
    /// </summary>
    public partial class AudioControl : UserControl, INotifyPropertyChanged
    {
#pragma warning disable CA2211
        /// <summary>
        /// Registered under the name "ClosedCommand" with a null default, so XAML refers to it by
        /// that name rather than by this field's name.
        /// </summary>
        public static readonly DependencyProperty ClosedCommandDependencyPropery =
            DependencyProperty.Register("ClosedCommand", typeof(System.Windows.Input.ICommand),
                typeof(AudioControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ClosedCommandParameterDependencyPropery =
            DependencyProperty.Register("ClosedCommandParameter", typeof(object), typeof(AudioControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Holds the selection as a (Start, End) TimeSpan pair; StartValue and EndValue rebuild it
        /// on each change, and its setter also forwards it to the clip.
        /// </summary>
        public static readonly DependencyProperty SelectionIntervalDependencyProperty =
            DependencyProperty.Register("SelectionInterval", typeof((TimeSpan Start, TimeSpan End)), typeof(AudioControl));

        /// <summary>
        /// Defaults to Stop; the constructor binds it to the Status of the AudioObject in
        /// DataContext, and the play button reads it to choose between play and pause.
        /// </summary>
        public static readonly DependencyProperty StatusDependencyProperty =
            DependencyProperty.Register("Status", typeof(PlayStatus), typeof(AudioControl),
                new PropertyMetadata(PlayStatus.Stop));

        /// <summary>
        /// Selection end in ticks; set to the clip's total length whenever a new AudioObject
        /// arrives.
        /// </summary>
        private long _endValue;
        /// <summary>
        /// Upper bound checked by the nudge buttons; set to the clip's total ticks on DataContext
        /// change.
        /// </summary>
        private long _maximum;
        /// <summary>
        /// Lower bound checked by the nudge buttons; it starts at 0.
        /// </summary>
        private long _minimum;
        private ImageSource _sliderBackgroundSource;
        /// <summary>
        /// Selection start in ticks; DataContext changes do not reset it, so it carries over to a
        /// new clip.
        /// </summary>
        private long _startValue;
        private System.Windows.Media.Brush sliderForeGround = System.Windows.Media.Brushes.White;
#pragma warning restore CA2211

        /// <summary>
        /// Raised after each play-button click, with the AudioObject as sender and the Status read
        /// after the play or pause call.
        /// </summary>
        private event EventHandler<PlayStatus> PlayStatusChangedEventHandler;

        /// <summary>
        /// Set when the control is unloaded; the polling loop then ends.
        /// </summary>
        private volatile bool _unloaded;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts a polling loop that runs about 30 times a second (one pass every 33 ms) until
        /// the control is unloaded. Each pass hops onto the UI thread, because the DataContext
        /// and these properties belong to the dispatcher. If playback has reached EndValue, it
        /// pauses and rewinds to StartValue. It then raises CurrentValue so bound sliders follow
        /// playback. Any exception, for example Invoke failing during shutdown, silently ends the
        /// loop.
        /// </summary>
        public AudioControl()
        {
            InitializeComponent();
            DataContextChanged += AudioControl_DataContextChanged;
            // Status follows the clip's playback status.
            SetBinding(StatusDependencyProperty, new System.Windows.Data.Binding(nameof(AudioObject.Status)));

            new Task(new Action(() =>
            {
                try
                {
                    while (!_unloaded)
                    {
                        // Invoke blocks this worker until the UI thread has run the body, so
                        // passes never overlap; when Application.Current is null the pass is
                        // skipped but the sleep still runs.
                        Application.Current?.Dispatcher.Invoke(new Action(() =>
                        {
                            // Example: with EndValue 50,000,000 (5 s) and playback at 50,100,000
                            // ticks, the clip is paused and moved back to StartValue.
                            if (CurrentValue >= EndValue)
                            {
                                if (DataContext is AudioObject ao)
                                {
                                    ao.Pause();
                                }
                                CurrentValue = StartValue;
                            }
                            OnPropertyChanged(nameof(CurrentValue));
                        }));
                        System.Threading.Thread.Sleep(33);
                    }
                }
                catch (Exception) { }
            })).Start();
        }

        /// <summary>
        /// 關閉命令
        /// </summary>
        public System.Windows.Input.ICommand ClosedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ClosedCommandDependencyPropery); }
            set { SetValue(ClosedCommandDependencyPropery, value); }
        }

        /// <summary>
        /// 關閉命令參數
        /// </summary>
        public object ClosedCommandParameter
        {
            get { return GetValue(ClosedCommandParameterDependencyPropery); }
            set { SetValue(ClosedCommandParameterDependencyPropery, value); }
        }

        /// <summary>
        /// Playback position in ticks, read live from the clip rather than stored, so the getter
        /// returns 0 when DataContext is not an AudioObject.
        /// </summary>
        public long CurrentValue
        {
            get
            {
                return (DataContext as AudioObject)?.CurrentTime.Ticks ?? 0;
            }
            set
            {
                if (DataContext != null && DataContext is AudioObject ctx)
                {
                    // Clamps into [StartValue, EndValue]; with 10,000,000 and 50,000,000, a value
                    // of 60,000,000 moves the clip to 50,000,000 and 5,000,000 moves it to
                    // 10,000,000. The change event is raised even when there is no clip.
                    if (value < StartValue)
                    {
                        value = StartValue;
                    }
                    else if (value > EndValue)
                    {
                        value = EndValue;
                    }
                    ctx.CurrentTime = new TimeSpan(value);
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 結束值
        /// </summary>
        public long EndValue
        {
            get { return _endValue; }
            set
            {
                // The interval is built from the incoming value, not _endValue, so it is correct
                // even though the field is assigned on the next line; the clip receives it before
                // EndValue's own change event.
                SelectionInterval = new(new TimeSpan(StartValue), new TimeSpan(value));
                OnPropertyChanged(ref _endValue, value);
            }
        }

        /// <summary>
        /// 檔名
        /// </summary>
        public string FileName
        {
            get
            {
                // Computed from DataContext, so DataContextChanged raises its change event by
                // hand.
                return (DataContext as AudioObject)?.FileName ?? "";
            }
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public long Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                OnPropertyChanged(ref _maximum, value);
            }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public long Minimum
        {
            get { return _minimum; }
            set
            {
                OnPropertyChanged(ref _minimum, value);
            }
        }

        /// <summary>
        /// 選擇範圍
        /// </summary>
        public (TimeSpan Start, TimeSpan End) SelectionInterval
        {
            get
            {
                return ((TimeSpan Start, TimeSpan End))GetValue(SelectionIntervalDependencyProperty);
            }

            set
            {
                // The clip receives the interval first; the dependency property is then set and a
                // change is raised under the name SelectionInterval.
                if (DataContext != null && DataContext is AudioObject ctx)
                {
                    ctx.SelectionInterval = value;
                }
                OnPropertyChanged(SelectionIntervalDependencyProperty, value);
            }
        }

        /// <summary>
        /// 背景 Source
        /// </summary>
        public ImageSource SliderBackgroundSource
        {
            get { return _sliderBackgroundSource; }
            set
            {
                OnPropertyChanged(ref _sliderBackgroundSource, value);
            }
        }

        /// <summary>
        /// 開始值
        /// </summary>
        public long StartValue
        {
            get { return _startValue; }
            set
            {
                // As with EndValue, the new start is paired with the current EndValue before the
                // field changes.
                SelectionInterval = new(new(value), new(EndValue));
                OnPropertyChanged(ref _startValue, value);
            }
        }

        /// <summary>
        /// 狀態
        /// </summary>
        public NAudioService.Shared.Enums.PlayStatus Status
        {
            get { return (PlayStatus)GetValue(StatusDependencyProperty); }
            set
            {
                OnPropertyChanged(StatusDependencyProperty, value);
            }
        }

        /// <summary>
        /// 滑桿前景
        /// </summary>
        public System.Windows.Media.Brush SliderForeGround
        {
            get { return sliderForeGround; }
            set
            {
                OnPropertyChanged(ref sliderForeGround, value);
            }
        }
#pragma warning restore CA2211

        private void AudioControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only an AudioObject triggers setup; other values, null included, leave the old
            // bounds and image in place.
            if (e.NewValue is AudioObject audioObject)
            {
                // Maximum and EndValue both become the clip length, so the selection reaches to
                // the end; StartValue keeps its previous value.
                Maximum = audioObject.TotalTime.Ticks;
                EndValue = audioObject.TotalTime.Ticks;

                // Not awaited: the image loads while this handler returns.
                LoadAudioTrackImageAsync(audioObject);

                OnPropertyChanged(nameof(FileName));
            }
        }
#pragma warning disable CA2211

        /// <summary>
        /// Tag "start" or "end" selects which bound moves; other tags and non-button senders do
        /// nothing.
        /// </summary>
        private void Button_ImproveValueClicked(object sender, RoutedEventArgs e)
        {
            // 1,000,000 ticks is 0.1 second in TimeSpan units.
            long delta = 1000000;

            if (sender is System.Windows.Controls.Button button)
            {
                if (button.Tag is string bound)
                {
                    switch (bound)
                    {
                        case "start":

                            delta += StartValue;

                            // The start must stay strictly inside (Minimum, Maximum) and below the
                            // end; StartValue 49,500,000 with EndValue 50,000,000 gives
                            // 50,500,000, which is not below EndValue, so nothing changes.
                            if (delta > Minimum && delta < Maximum && delta < EndValue)
                            {
                                StartValue = delta;
                            }

                            break;

                        case "end":
                            delta += EndValue;

                            // The end must stay above StartValue and strictly below Maximum, so
                            // once EndValue equals Maximum this button cannot move it.
                            if (delta > Minimum && delta < Maximum && delta > StartValue)
                            {
                                EndValue = delta;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when DataContext is an AudioObject; Pause and Stop lead to play, Play leads to
        /// pause, and any other state leaves playback alone but still raises the event.
        /// </summary>
        private void Button_PlayControl_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is AudioObject ctx)
            {
                switch (Status)
                {
                    case PlayStatus.Pause:
                    case PlayStatus.Stop:
                        // A position before the start, or at or past the end, is rewound first, so
                        // playback begins at the selection start instead of outside it.
                        if (CurrentValue < StartValue || CurrentValue >= EndValue)
                        {
                            CurrentValue = StartValue;
                        }
                        ctx.Play();

                        break;

                    case PlayStatus.Play:
                        ctx.Pause();
                        break;

                    default:
                        break;
                }

                PlayStatusChangedEventHandler?.Invoke(DataContext, Status);
            }
        }

        private void Button_ReduceValueClicked(object sender, RoutedEventArgs e)
        {
            // Works like the increase handler, but steps back by 0.1 second.
            long delta = -1000000;
            if (sender is System.Windows.Controls.Button button)
            {
                if (button.Tag is string bound)
                {
                    switch (bound)
                    {
                        case "start":

                            delta += StartValue;

                            // The check is strictly greater than Minimum (0 by default), so a
                            // start of 1,000,000 cannot step down to 0 here.
                            if (delta > Minimum && delta < Maximum && delta < EndValue)
                            {
                                StartValue = delta;
                            }

                            break;

                        case "end":
                            delta += EndValue;

                            // The end cannot drop to or below StartValue; StartValue 10,000,000
                            // with EndValue 10,500,000 gives 9,500,000, which is rejected.
                            if (delta > Minimum && delta < Maximum && delta > StartValue)
                            {
                                EndValue = delta;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops playback and the polling loop when the control leaves the tree, and swallows any
        /// failure so unloading continues.
        /// </summary>
        private void Control_AudioControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _unloaded = true;
            try
            {
                if (DataContext != null && DataContext is AudioObject ctx)
                {
                    ctx.Stop();
                }
            }
            catch
            {
            }
        }

        private async void LoadAudioTrackImageAsync(AudioObject ao)
        {
            // The loading overlay stays visible until the await finishes; the rest of the method
            // resumes on the UI thread, which owns Border_Loading.
            Border_Loading.Visibility = Visibility.Visible;
            System.Drawing.Image? image = await ao.AudioVisualAsync();
            if (image != null)
            {
                // ToBitmapSource is called on a Bitmap copy of the returned image; both are
                // released once the source is made.
                using (image)
                using (var bitmap = new Bitmap(image))
                {
                    SliderBackgroundSource = bitmap.ToBitmapSource();
                }
            }
            // Hidden whether or not an image came back; a null result keeps the previous
            // background.
            Border_Loading.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Raises PropertyChanged by name; used for computed values such as CurrentValue and
        /// FileName.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Sets a dependency property, then raises PropertyChanged under the caller's name, so
        /// INotifyPropertyChanged listeners also see dependency property changes. No equality check
        /// is made, so the event fires on every set.
        /// </summary>
        private void OnPropertyChanged<T>(DependencyProperty target, T val, [CallerMemberName] string? propertyName = "")
        {
            SetValue(target, val);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Field-backed counterpart: stores into the ref field and raises the event for the
        /// caller's property, also without comparing values.
        /// </summary>
        private void OnPropertyChanged<T>(ref T target, T val, [CallerMemberName] string propertyName = "")
        {
            target = val;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Allowed keys are digits from the top row or keypad without Shift alone, plus Back,
            // Left, Right, Return and the two decimal-point keys; anything else is marked handled
            // and never reaches the text box.
            if ((((e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9) && (Keyboard.Modifiers != System.Windows.Input.ModifierKeys.Shift))
                ||
                ((e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9) && (Keyboard.Modifiers != System.Windows.Input.ModifierKeys.Shift))
                ||
                (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right || e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Decimal || e.Key == System.Windows.Input.Key.OemPeriod)))
            {
                // For allowed keys, Handled is written only when a modifier is held, and then it
                // is set to false, so the key still passes on.
                if (e.KeyboardDevice.Modifiers != System.Windows.Input.ModifierKeys.None)
                {
                    e.Handled = false;
                }
            }
            else
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (sender is not System.Windows.Controls.TextBox textBox)
            {
                return;
            }
            // Accepts a dot followed by digits, or digits with at most one dot, empty text
            // included; "12" plus "." gives "12.", which is allowed, while "1.2" plus "." gives
            // "1.2.", which is rejected.
            string pattern = @"^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$";
            Regex regex = new Regex(pattern);
            // Tests the text as it would read with the typed characters inserted at the caret, and
            // blocks the input when the pattern fails.
            e.Handled = !regex.IsMatch(textBox.Text.Insert(textBox.SelectionStart, e.Text));
            textBox.Text = textBox.Text.Trim();
        }

#pragma warning restore CA2211
    }
}
