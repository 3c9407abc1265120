/*
 * Drives each job through the view models and RunProcess helpers that the screens call, using
 * inputs that Media generates. Outputs are checked by sample count, peak, reported duration or the
 * amplitude of a single frequency. The video input is itself made by running an ffmpeg found on
 * the path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AudioClips.DeskTop.NF.Help;
using AudioClips.DeskTop.NF.ViewModels;
using AudioClips.DeskTop.NF.ViewModels.PageViewModels;
using NAudioService.Shared.Models;
using Xunit;

namespace AudioClips.Tests
{
    /// <summary>
    /// Each job of the program, through the code that its screen calls.
    /// </summary>
    public class JobTests
    {
        private readonly string _folder = Media.Folder();

        [Fact]
        public async Task ClipWritesTheSelectionAndPassesVolumeThroughFFmpeg()
        {
            string source = Media.Wave(_folder, "song.wav", Media.Tone(441, 0.8, 3));
            var page = new AudioClipsPageViewModel { SourceAudio = new AudioObject(source) };
            page.SourceAudio.SelectionInterval = (TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2.5));

            string plain = Path.Combine(_folder, "plain.wav");
            Assert.True(await page.AudioClipsCommandAsync(plain));
            // The selection from 1 s to 2.5 s lasts 1.5 s, and 1.5 × 44100 gives 66150 mono
            // samples.
            Assert.Equal(66150, Media.Samples(plain).Length);

            // Under a culture that writes decimals with a comma, the filter keeps its points.
            page.SourceAudio.PlayVolume = 50;
            string quiet = Path.Combine(_folder, "quiet.wav");
            Assert.True(await Media.InGerman(() => page.AudioClipsCommandAsync(quiet)));
            // A volume of 50 should halve the 0.8 tone, so the peak is expected near 0.4.
            Assert.InRange(Media.Peak(Media.Samples(quiet)), 0.35, 0.45);
        }

        [Fact]
        public async Task MergeJoinsTheSelectionsOfTheClips()
        {
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "AudioClips"));
            var page = new AudioMergePageViewModel();
            var first = new AudioObject(Media.Wave(_folder, "first.wav", Media.Tone(441, 0.5, 2))) { SelectionInterval = (TimeSpan.Zero, TimeSpan.FromSeconds(1)) };
            var second = new AudioObject(Media.Wave(_folder, "second.wav", Media.Tone(882, 0.5, 2))) { SelectionInterval = (TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(2)), PlayVolume = 50 };
            // Inserting at Count - 1 keeps the collection's final entry at its end. Combine's
            // summary calls that entry the null that ends the merge list.
            page.AudioObservableCollection.Insert(page.AudioObservableCollection.Count - 1, first);
            page.AudioObservableCollection.Insert(page.AudioObservableCollection.Count - 1, second);

            // The second clip's volume passes through ffmpeg under a comma culture.
            string target = Path.Combine(_folder, "merged.wav");
            Assert.True(await Media.InGerman(() => page.AudioMergeCommandAsync(target)));
            // One second from the first clip and 1.5 s from the second give 2.5 s, or 110250
            // samples, with 100 samples of slack on either side.
            Assert.InRange(Media.Samples(target).Length, 44100 * 2.5 - 100, 44100 * 2.5 + 100);
        }

        [Fact]
        public void ConvertRunsFFmpegAndReportsProgress()
        {
            string source = Media.Wave(_folder, "song.wav", Media.Tone(441, 0.5, 2));
            string target = Path.Combine(_folder, "song.mp3");
            TimeSpan progress = TimeSpan.Zero;
            // RunProcess.Action is static, so it is reset in the finally block; otherwise a later
            // test would still write into this local.
            RunProcess.Action = time => progress = time;
            try
            {
                Assert.True(RunProcess.RunFFmpegProcess($"-i \"{source}\" -f mp3 -acodec libmp3lame -ac 2 -ar 44100 \"{target}\"", target));
            }
            finally
            {
                RunProcess.Action = null;
            }
            // The callback must have reported more than 1 s of the 2 s input. Item2 of
            // GetVideoInfo is the duration the output is checked against.
            Assert.True(progress > TimeSpan.FromSeconds(1));
            Assert.Equal(TimeSpan.FromSeconds(2), RunProcess.GetVideoInfo(target).Item2);
        }

        [Fact]
        public async Task AudioExtractionWritesTheVideosSoundTrack()
        {
            string video = Path.Combine(_folder, "video.mp4");
            // lavfi generates a 3 s black 64×64 picture and a 440 Hz sine wave. -shortest ends the
            // file with the shorter stream.
            Media.FFmpeg($"-f lavfi -i color=c=black:s=64x64:d=3 -f lavfi -i sine=frequency=440:duration=3 -c:v mpeg4 -shortest \"{video}\"");
            var dialog = new AudioExtractionViewModel { FilePath = video };

            Assert.True(await dialog.ExtractAsync());
            // The sound track is expected beside the video, under the same name with an .mp3
            // extension.
            Assert.Equal(Path.Combine(_folder, "video.mp3"), dialog.TargetPath);
            Assert.Equal(TimeSpan.FromSeconds(3), RunProcess.GetVideoInfo(dialog.TargetPath).Item2);
        }

        [Fact]
        public async Task AccompanimentKeepsWhatTheChannelsDoNotShare()
        {
            var shared = Media.Tone(441, 0.4, 2);
            var left = new NAudio.Wave.SampleProviders.MixingSampleProvider(new[] { Media.Tone(441, 0.4, 2), Media.Tone(1323, 0.3, 2) });
            // Left carries the shared 441 Hz tone plus a 1323 Hz tone at 0.3, and right carries
            // only the shared 441 Hz tone. Keeping what the channels do not share should leave
            // only the 1323 Hz tone.
            string song = Media.Wave(_folder, "song.wav", new NAudio.Wave.SampleProviders.MultiplexingSampleProvider(new[] { left, shared }, 2));
            var dialog = new AccompanimentExtractionViewModel { FilePath = song };

            Assert.True(await dialog.ExtractAsync());
            // The expected name adds (1) to the name of the source, which already occupies
            // song.wav in this folder.
            Assert.Equal(Path.Combine(_folder, "song(1).wav"), dialog.TargetPath);
            float[] samples = Media.Samples(dialog.TargetPath);
            // Channel 0 of the stereo result should hold the 1323 Hz tone at about 0.3, while the
            // 441 Hz tone should have cancelled to almost nothing.
            Assert.InRange(Media.Amplitude(samples, 2, 0, 1323), 0.25, 0.35);
            Assert.True(Media.Amplitude(samples, 2, 0, 441) < 0.01);
        }
    }
}
