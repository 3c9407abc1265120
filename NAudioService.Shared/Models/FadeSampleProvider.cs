/*
 * Scales each frame of a wrapped source by a linear fade envelope. A clock in seconds starts at
 * the source's start time and advances one frame per frame processed, so reads must follow
 * playback order. Each frame's gain is the lower of a rising and a falling ramp, kept between 0
 * and 1.
 */
using System;
using NAudio.Wave;

namespace NAudioService.Shared.Models
{
    /// <summary>
    /// Reads a source that starts at <c>start</c> and scales each frame so that the sound rises
    /// from silence over fadeIn after fadeStart and falls to silence over fadeOut before fadeEnd.
    /// </summary>
    internal class FadeSampleProvider : ISampleProvider
    {
        private readonly ISampleProvider _source;
        private readonly double _fadeStart, _fadeEnd, _fadeIn, _fadeOut;
        private double _seconds;

        public FadeSampleProvider(ISampleProvider source, TimeSpan start, (TimeSpan Start, TimeSpan End) fade, double fadeInMilliseconds, double fadeOutMilliseconds)
        {
            _source = source;
            _seconds = start.TotalSeconds;
            _fadeStart = fade.Start.TotalSeconds;
            _fadeEnd = fade.End.TotalSeconds;
            _fadeIn = fadeInMilliseconds / 1000;
            _fadeOut = fadeOutMilliseconds / 1000;
        }

        public WaveFormat WaveFormat => _source.WaveFormat;

        public int Read(float[] buffer, int offset, int count)
        {
            int read = _source.Read(buffer, offset, count);
            int channels = WaveFormat.Channels;
            double frameSeconds = 1.0 / WaveFormat.SampleRate;
            for (int i = 0; i < read; i += channels)
            {
                double gain = 1;
                // A length of zero turns that ramp off and avoids dividing by zero. For example,
                // with fade start 0.5 s, fade in 0.5 s and the clock at 0.75 s, the gain is 0.25 /
                // 0.5 = 0.5.
                if (_fadeIn > 0)
                {
                    gain = Math.Min(gain, (_seconds - _fadeStart) / _fadeIn);
                }
                if (_fadeOut > 0)
                {
                    gain = Math.Min(gain, (_fadeEnd - _seconds) / _fadeOut);
                }
                // Before the fade start or after the fade end a ramp goes negative, and this clamp
                // turns those frames silent.
                gain = Math.Max(0, gain);
                // The bound keeps a partial last frame within the samples actually read.
                for (int c = 0; c < channels && i + c < read; c++)
                {
                    buffer[offset + i + c] *= (float)gain;
                }
                _seconds += frameSeconds;
            }
            return read;
        }
    }
}
