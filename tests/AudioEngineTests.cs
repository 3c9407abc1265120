/*
 * Tests AudioObject's cut, fade and waveform work on mono or stereo tones that Media writes into a
 * temp folder made for each test instance. Results are judged by sample counts, peaks over short
 * windows, and pixel colours of the rendered image.
 */
using System;
using System.Drawing;
using System.IO;
using NAudioService.Shared.Models;
using Xunit;

namespace AudioClips.Tests
{
    public class AudioEngineTests
    {
        private readonly string _folder = Media.Folder();

        [Fact]
        public void FadeLowersTheFirstAndLastSamplesOfTheCut()
        {
            var audio = new AudioObject(Media.Wave(_folder, "tone.wav", Media.Tone(441, 0.8, 2))) { FadeInMilliseconds = 500, FadeOutMilliseconds = 500 };
            var interval = (TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(1.5));
            string plain = Path.Combine(_folder, "plain.wav"), faded = Path.Combine(_folder, "faded.wav");

            Assert.True(audio.AudioCut(plain, interval));
            // The fade is applied between two cuts of the same interval. The first output stays an
            // unfaded reference and only the second should carry the ramps.
            audio.AudioFade(interval);
            Assert.True(audio.AudioCut(faded, interval));

            float[] plainSamples = Media.Samples(plain), fadedSamples = Media.Samples(faded);
            // The cut runs from 0.5 s to 1.5 s, which is 1 s of mono at 44100 Hz, or 44100
            // samples.
            Assert.Equal(44100, fadedSamples.Length);
            // 441 samples is 10 ms, more than four cycles of the 441 Hz tone (100 samples per
            // cycle), so the window reaches the tone's 0.8 peak.
            Assert.InRange(Media.Peak(plainSamples, 0, 441), 0.75, 0.85);
            Assert.True(Media.Peak(fadedSamples, 0, 441) < 0.02);
            Assert.True(Media.Peak(fadedSamples, 44100 - 441, 441) < 0.02);
            // These 882 samples straddle the midpoint, where the 500 ms fade in ends and the fade
            // out begins, so the gain there is close to 1.
            Assert.InRange(Media.Peak(fadedSamples, 22050 - 441, 882), 0.75, 0.85);
        }

        [Fact]
        public void CutAnswersFalseWhenItCannotWrite()
        {
            var audio = new AudioObject(Media.Wave(_folder, "tone.wav", Media.Tone(441, 0.5, 1)));

            // Neither a target inside a folder that does not exist nor one with an .ogg extension
            // may throw; each must answer false.
            Assert.False(audio.AudioCut(Path.Combine(_folder, "missing", "cut.wav"), audio.SelectionInterval));
            Assert.False(audio.AudioCut(Path.Combine(_folder, "cut.ogg"), audio.SelectionInterval));
        }

        [Fact]
        public async System.Threading.Tasks.Task WaveformShowsThePenWhereThereIsSoundAndOnlyTheBackgroundInSilence()
        {
            Color pen = Color.FromArgb(255, 170, 0, 255), background = Color.FromArgb(255, 0x6a, 0x1b, 0x9a);
            // Two seconds of stereo tone followed by two seconds of stereo silence, so the left
            // half of the image has sound and the right half has none.
            var audio = new AudioObject(Media.Wave(_folder, "half.wav", Media.Tone(441, 0.8, 2, 2), Media.Tone(0, 0, 2, 2))) { PenColor = pen, BackgroundColor = background };

            using (var image = new Bitmap(await audio.AudioVisualAsync()))
            {
                int middle = image.Height / 2;
                Assert.Equal(pen.ToArgb(), image.GetPixel(image.Width / 4, middle).ToArgb());
                for (int y = 0; y < image.Height; y++)
                {
                    // Three quarters across lies in the silent half, where every row, including
                    // the middle, must be the background colour.
                    Assert.Equal(background.ToArgb(), image.GetPixel(image.Width * 3 / 4, y).ToArgb());
                }
            }
        }
    }
}
