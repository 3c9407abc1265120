using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NAudioService.Shared.Models;

namespace NAudioService.Shared.Services
{
    /// <summary>
    /// Joins several audio files into one.
    /// </summary>
    public static class AudioProcessService
    {
        /// <summary>
        /// Joins the items' whole files in order, each with its own fade in and fade out.
        /// </summary>
        public static bool AudioCombine(AudioObject[] items, string targetPath, Action<double> progress)
        {
            return Join(items, targetPath, progress, item => (TimeSpan.Zero, item.TotalTime), true);
        }

        /// <summary>
        /// Joins each item's SelectionInterval in order; the null entry that ends the merge list is
        /// skipped.
        /// </summary>
        public static bool Combine(AudioObject[] items, string targetPath, Action<double> progress)
        {
            return Join(items.Where(item => item != null).ToArray(), targetPath, progress, item => item.SelectionInterval, false);
        }

        private static bool Join(AudioObject[] items, string targetPath, Action<double> progress, Func<AudioObject, (TimeSpan Start, TimeSpan End)> interval, bool fade)
        {
            if (items.Length == 0)
            {
                return false;
            }
            var readers = new List<AudioFileReader>();
            try
            {
                var parts = new List<ISampleProvider>();
                WaveFormat format = null;
                foreach (var item in items)
                {
                    var reader = new AudioFileReader(item.FilePath);
                    readers.Add(reader);
                    var part = item.Read(reader, interval(item), fade ? interval(item) : null);
                    format ??= part.WaveFormat;
                    parts.Add(Match(part, format));
                }
                bool written = AudioWriter.Write(new ConcatenatingSampleProvider(parts), targetPath);
                progress?.Invoke(1);
                return written;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                readers.ForEach(reader => reader.Dispose());
            }
        }

        /// <summary>
        /// Brings a part to the channel count and sample rate of the first part.
        /// </summary>
        private static ISampleProvider Match(ISampleProvider part, WaveFormat format)
        {
            if (part.WaveFormat.Channels == 1 && format.Channels == 2)
            {
                part = new MonoToStereoSampleProvider(part);
            }
            else if (part.WaveFormat.Channels == 2 && format.Channels == 1)
            {
                part = new StereoToMonoSampleProvider(part);
            }
            if (part.WaveFormat.SampleRate != format.SampleRate)
            {
                part = new WdlResamplingSampleProvider(part, format.SampleRate);
            }
            return part;
        }
    }
}
