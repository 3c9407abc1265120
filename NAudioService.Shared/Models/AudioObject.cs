using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NAudioService.Shared.Enums;

namespace NAudioService.Shared.Models
{
    /// <summary>
    /// One audio file: playback, the selected interval, and the cuts written from it.
    /// </summary>
    public class AudioObject : INotifyPropertyChanged
    {
        private readonly AudioFileReader _reader;
        private WaveOutEvent _waveOut;
        private (TimeSpan Start, TimeSpan End)? _fadeInterval;
        private PlayStatus _status = PlayStatus.Stop;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised whenever Status changes, also when playback reaches the end.
        /// </summary>
        public event EventHandler<PlayStatus> PlayStatusChangedEventHandler;

        public AudioObject(string path)
        {
            FilePath = path;
            _reader = new AudioFileReader(path);
            SelectionInterval = (TimeSpan.Zero, _reader.TotalTime);
        }

        internal string FilePath { get; }

        public string FileName => Path.GetFileName(FilePath);

        public TimeSpan TotalTime => _reader.TotalTime;

        /// <summary>
        /// The playback position; setting it seeks.
        /// </summary>
        public TimeSpan CurrentTime
        {
            get => _reader.CurrentTime;
            set => _reader.CurrentTime = value;
        }

        public (TimeSpan Start, TimeSpan End) SelectionInterval { get; set; }

        public Color PenColor { get; set; } = Color.White;

        public Color BackgroundColor { get; set; } = Color.Black;

        /// <summary>
        /// Playback volume in percent; 100 leaves the sound unchanged.
        /// </summary>
        public int PlayVolume { get; set; } = 100;

        /// <summary>
        /// Playback speed; 1 leaves the sound unchanged.
        /// </summary>
        public double PlaySpeed { get; set; } = 1;

        public double FadeInMilliseconds { get; set; }

        public double FadeOutMilliseconds { get; set; }

        public PlayStatus Status
        {
            get => _status;
            private set
            {
                if (_status == value)
                {
                    return;
                }
                _status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
                PlayStatusChangedEventHandler?.Invoke(this, value);
            }
        }

        public void Play()
        {
            if (_waveOut == null)
            {
                _waveOut = new WaveOutEvent();
                _waveOut.PlaybackStopped += (sender, e) => Status = PlayStatus.Stop;
                _waveOut.Init(_reader);
            }
            _reader.Volume = PlayVolume / 100f;
            _waveOut.Play();
            Status = PlayStatus.Play;
        }

        /// <summary>
        /// Pauses playback; a clip that is not playing stays as it is.
        /// </summary>
        public void Pause()
        {
            if (Status == PlayStatus.Play)
            {
                _waveOut.Pause();
                Status = PlayStatus.Pause;
            }
        }

        /// <summary>
        /// Stops playback and goes back to the start of the selection.
        /// </summary>
        public void Stop()
        {
            _waveOut?.Stop();
            CurrentTime = SelectionInterval.Start;
            Status = PlayStatus.Stop;
        }

        /// <summary>
        /// The next AudioCut fades in over FadeInMilliseconds from the interval's start and out over
        /// FadeOutMilliseconds to its end.
        /// </summary>
        public void AudioFade((TimeSpan Start, TimeSpan End) interval)
        {
            _fadeInterval = interval;
        }

        /// <summary>
        /// Writes the interval to targetPath in the format of its extension (WAV or MP3); false
        /// when it cannot.
        /// </summary>
        public bool AudioCut(string targetPath, (TimeSpan Start, TimeSpan End) interval)
        {
            var fade = _fadeInterval;
            _fadeInterval = null;
            try
            {
                using (var reader = new AudioFileReader(FilePath))
                {
                    return AudioWriter.Write(Read(reader, interval, fade), targetPath);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The interval of an open reader, faded over the given fade interval when there is one.
        /// </summary>
        internal ISampleProvider Read(AudioFileReader reader, (TimeSpan Start, TimeSpan End) interval, (TimeSpan Start, TimeSpan End)? fade)
        {
            reader.CurrentTime = interval.Start;
            ISampleProvider provider = new OffsetSampleProvider(reader) { Take = interval.End - interval.Start };
            if (fade.HasValue)
            {
                provider = new FadeSampleProvider(provider, interval.Start, fade.Value, FadeInMilliseconds, FadeOutMilliseconds);
            }
            return provider;
        }

        /// <summary>
        /// The waveform of the whole file in PenColor on BackgroundColor.
        /// </summary>
        public Task<Image> AudioVisualAsync()
        {
            return Task.Run<Image>(() =>
            {
                const int width = 1000, height = 200;
                var bitmap = new Bitmap(width, height);
                using (var reader = new AudioFileReader(FilePath))
                using (var graphics = Graphics.FromImage(bitmap))
                using (var pen = new SolidBrush(PenColor))
                {
                    graphics.Clear(BackgroundColor);
                    long samples = reader.Length / (reader.WaveFormat.BitsPerSample / 8);
                    int channels = reader.WaveFormat.Channels;
                    int perColumn = (int)Math.Max(1, (samples / channels + width - 1) / width) * channels;
                    var buffer = new float[perColumn];
                    for (int x = 0; x < width; x++)
                    {
                        int read = reader.Read(buffer, 0, perColumn);
                        if (read <= 0)
                        {
                            break;
                        }
                        float peak = 0;
                        for (int i = 0; i < read; i++)
                        {
                            peak = Math.Max(peak, Math.Abs(buffer[i]));
                        }
                        int line = (int)Math.Round(Math.Min(1, peak) * height);
                        if (line > 0)
                        {
                            graphics.FillRectangle(pen, x, (height - line) / 2, 1, line);
                        }
                    }
                }
                return bitmap;
            });
        }
    }
}
