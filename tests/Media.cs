/*
 * Makes test inputs and measures the outputs. SignalGenerator tones are cut to length, joined and
 * written as 16-bit WAV, then read back as floats and measured by peak or by single-frequency
 * amplitude. It also runs a system ffmpeg and swaps the current culture around an async step.
 */
using System;
using System.IO;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace AudioClips.Tests
{
    /// <summary>
    /// Makes the media files that the tests feed to the program.
    /// </summary>
    internal static class Media
    {
        public static string Folder()
        {
            // A fresh GUID per call keeps tests that reuse names such as song.wav apart, since
            // xUnit makes a new class instance, and so a new folder, for every test.
            string folder = Path.Combine(Path.GetTempPath(), "AudioClipsTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A tone of the given frequency, amplitude and length; a frequency of 0 gives silence.
        /// </summary>
        public static ISampleProvider Tone(double frequency, double gain, double seconds, int channels = 1)
        {
            // The generator never ends on its own; Take limits it to the requested length.
            var tone = new SignalGenerator(44100, channels) { Frequency = frequency, Gain = frequency > 0 ? gain : 0, Type = SignalGeneratorType.Sin };
            return new OffsetSampleProvider(tone) { Take = TimeSpan.FromSeconds(seconds) };
        }

        public static string Wave(string folder, string name, params ISampleProvider[] parts)
        {
            string path = Path.Combine(folder, name);
            // Writing 16-bit samples quantises them, so values read back differ slightly from the
            // generated floats.
            WaveFileWriter.CreateWaveFile16(path, new ConcatenatingSampleProvider(parts));
            return path;
        }

        public static float[] Samples(string path)
        {
            using (var reader = new AudioFileReader(path))
            {
                // AudioFileReader reports Length in bytes of 32-bit float output, so dividing by 4
                // gives the sample count. The resize trims the array to what was actually read.
                var samples = new float[reader.Length / 4];
                int read = reader.Read(samples, 0, samples.Length);
                Array.Resize(ref samples, read);
                return samples;
            }
        }

        /// <summary>
        /// The amplitude of one frequency in the samples of one channel.
        /// </summary>
        public static double Amplitude(float[] samples, int channels, int channel, double frequency, int sampleRate = 44100)
        {
            double sin = 0, cos = 0;
            int frames = samples.Length / channels;
            for (int i = 0; i < frames; i++)
            {
                // Correlates one channel with a sine and a cosine at the frequency. The pair's
                // magnitude does not depend on the tone's phase.
                double angle = 2 * Math.PI * frequency * i / sampleRate;
                sin += samples[i * channels + channel] * Math.Sin(angle);
                cos += samples[i * channels + channel] * Math.Cos(angle);
            }
            // Doubling and dividing by the frame count turns the sum into an amplitude. A 0.3 sine
            // over whole cycles sums to about 0.3 × frames / 2, which gives back 0.3.
            return 2 * Math.Sqrt(sin * sin + cos * cos) / frames;
        }

        /// <summary>
        /// Runs Debian's ffmpeg, for input that NAudio cannot make.
        /// </summary>
        public static void FFmpeg(string arguments)
        {
            // -y overwrites an existing target and -loglevel error silences progress output. The
            // call blocks until ffmpeg exits.
            using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg", "-loglevel error -y " + arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Runs a step under German settings, which write 0.5 as "0,5".
        /// </summary>
        public static async System.Threading.Tasks.Task<T> InGerman<T>(Func<System.Threading.Tasks.Task<T>> step)
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                return await step();
            }
            finally
            {
                // The finally block restores the caller's culture even when the step throws.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        public static double Peak(float[] samples, int from = 0, int count = -1)
        {
            double peak = 0;
            // A negative count means to the end of the array. For example, from 44100 - 441 with
            // count 441 ends at 44100.
            int end = count < 0 ? samples.Length : from + count;
            for (int i = from; i < end; i++)
            {
                peak = Math.Max(peak, Math.Abs(samples[i]));
            }
            return peak;
        }
    }
}
