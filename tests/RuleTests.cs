/*
 * Checks what the jobs depend on: FFmpeg helpers given a file that is not media, the free-use
 * counter and its saved config file, file hashing, and the fallback for a language with no
 * dictionary.
 */
using System.IO;
using AudioClips.Desktop.Services;
using AudioClips.DeskTop.NF.Help;
using AudioClips.DeskTop.NF.Models;
using AudioClips.DeskTop.NF.ViewModels;
using Xunit;

namespace AudioClips.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        private readonly string _folder = Media.Folder();

        [Fact]
        public void FFmpegStepsFailWithoutMedia()
        {
            string text = Path.Combine(_folder, "notes.txt");
            File.WriteAllText(text, "not media");
            string target = Path.Combine(_folder, "notes.mp3");

            Assert.False(RunProcess.RunFFmpegProcess($"-i \"{text}\" \"{target}\"", target));
            var info = RunProcess.GetVideoInfo(text);
            Assert.False(info.Item1);
            // A text file must yield false, and a duration of zero ticks, rather than an
            // exception.
            Assert.Equal(0, info.Item2.Ticks);
        }

        [Fact]
        public void FreeUsesRemainNeverBelowZeroAndSurviveAReload()
        {
            var config = new ConfigViewModel { DailyCount = 3, UsedCount = 5 };
            // Remain is the daily count minus the used count, floored at zero: 3 - 5 gives 0, and
            // 3 - 1 gives 2.
            Assert.Equal(0, config.Remain);

            config.UsedCount = 1;
            Assert.Equal(2, config.Remain);
            // A new instance reading 1 shows that setting UsedCount saved it to the config file.
            Assert.Equal(1, new ConfigViewModel().UsedCount);

            // An emptied config file loads as a new one.
            File.WriteAllText(ConfigViewModel._configPath, "");
            // A Remain of 3 means the default daily count with nothing yet used.
            Assert.Equal(3, new ConfigViewModel().Remain);
        }

        [Fact]
        public void FileMD5IsTheHashOfTheFilesBytes()
        {
            string song = Media.Wave(_folder, "song.wav", Media.Tone(441, 0.5, 15)), empty = Path.Combine(_folder, "empty.wav");
            File.WriteAllBytes(empty, new byte[0]);

            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // The expected value is the MD5 of the file's bytes as uppercase hex without
                // dashes.
                Assert.Equal(System.BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(song))).Replace("-", ""), LantanexJsonModel.GetFileMD5(song));
            }
            // The standard MD5 of zero bytes, so an empty file still hashes rather than failing.
            Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", LantanexJsonModel.GetFileMD5(empty));
        }

        [Fact]
        public void LanguageWithoutADictionaryFallsBackToChinese()
        {
            var settings = new SettingService();
            string announced = null;
            settings.LanguageChangedHandler += language => announced = language;

            // Asking for en-US, which has no dictionary, must leave the setting at zh-CN, and the
            // change handler must report zh-CN too.
            settings.Language = "en-US";
            Assert.Equal("zh-CN", settings.Language);
            Assert.Equal("zh-CN", announced);
        }
    }
}
