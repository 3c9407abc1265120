/*
 * Runs the ffmpeg.exe in the application's base directory as a hidden process with redirected
 * streams. RunFFmpegProcess converts with caller-built arguments, reads stderr asynchronously and
 * passes each "time=" progress value to the static Action callback. GetVideoInfo and GetAudioInfo
 * run ffmpeg with only "-i file" and parse the stream description it prints to stderr: duration
 * from the "Duration: " text, audio fields from a regex. Every method catches all exceptions and
 * returns false, a false tuple or null instead.
 */
using AudioClips.DeskTop.NF.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace AudioClips.DeskTop.NF.Help
{
    /// <summary>
    /// 正常转码启动FFmpeg.exe处理和截图处理
    /// </summary>
    public class RunProcess
    {
        /// <summary>
        /// Progress callback shared by all conversions; set it before RunFFmpegProcess. It is
        /// raised on the thread that reads stderr, not on the caller's thread, so UI handlers must
        /// marshal.
        /// </summary>
        public static Action<TimeSpan> Action;
        /// <summary>
        /// FFmpeg转说明
        /// </summary>
        /// <returns></returns>
        public static bool RunFFmpegProcess(string Parameters, string outPath)
        {
            try
            {
                // 确定执行程序
                string proName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
                // Without ffmpeg.exe next to the application nothing is started and the result is
                // false.
                if (File.Exists(proName))
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(proName);
                    // 使用操作系统外壳程序启动进程
                    startInfo.UseShellExecute = false;
                    // 隐藏大小，极小化，最大化或将默认设置为正常
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.CreateNoWindow = true;          //不显示DOS窗口
                    startInfo.RedirectStandardOutput = true;  //重定向输出
                    startInfo.RedirectStandardInput = true;   //重定向输入
                    startInfo.RedirectStandardError = true;   //重定向错误输出
                    Process p = new Process();
                    startInfo.Arguments = Parameters;
                    p.ErrorDataReceived += new DataReceivedEventHandler(Output);
                    p.StartInfo = startInfo;
                    // 启动进程
                    p.Start();
                    // ffmpeg writes its progress lines to stderr, so asynchronous reading of that
                    // stream feeds Output during the conversion.
                    p.BeginErrorReadLine();
                    // Blocks the calling thread until the conversion finishes.
                    p.WaitForExit();
                    p.Close();
                    p.Dispose();
                    // The exit code is not checked; success means outPath exists once ffmpeg has
                    // exited.
                    return File.Exists(outPath);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 输出转码信息
        /// </summary>
        static void Output(object sender, DataReceivedEventArgs e)
        {
            // Example: "frame=100 fps=25 time=00:01:02.50 bitrate=128k" splits after the first
            // "time=", keeps "00:01:02.50" up to the space, and parses to 1 min 2.5 s. Values such
            // as "N/A" fail TryParse and are skipped.
            if (!string.IsNullOrEmpty(e.Data))
            {
                if (e.Data.Contains("time="))
                {
                    string timeString = e.Data.Split(new string[] { "time=" }, 2, StringSplitOptions.RemoveEmptyEntries)[1];
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in timeString)
                    {
                        if (item == ' ') break;
                        sb.Append(item);
                    }

                    if (TimeSpan.TryParse(sb.ToString(), out var timeSpan))
                    {
                        Action?.Invoke(timeSpan);
                    }
                }
            }
        }
        /// <summary>
        /// Returns (true, duration) on success; on any failure, including a missing or unparsable
        /// duration, the catch returns (false, zero).
        /// </summary>
        public static Tuple<bool, TimeSpan> GetVideoInfo(string sourceFile)
        {
            try
            {
                string ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
                using (Process p = new())
                {
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.FileName = ffmpegPath;
                    p.StartInfo.Arguments = $"-i \"{sourceFile}\"";  // 必须设置ffmpeg.exe路径，这样才能执行ffmpeg命令
                    p.Start();
                    StreamReader reader = p.StandardError;//截取输出流
                    // 流读到结尾
                    string outPut = reader.ReadToEnd();
                    p.WaitForExit();//等待转换完毕

                    // Takes the eight characters after "Duration: ": "00:03:25.47" yields
                    // "00:03:25", so hours 0, minutes 3, seconds 25; the fraction is dropped.
                    string[] durationTimes = outPut.Substring(
                        outPut.IndexOf("Duration: ") + "Duration: ".Length, "00:00:00".Length).Split(':');
                    int hour = int.Parse(durationTimes[0]);
                    int minute = int.Parse(durationTimes[1]);
                    int second = int.Parse(durationTimes[2]);

                    return new Tuple<bool, TimeSpan>(true, new TimeSpan(hour, minute, second));
                }
            }
            catch (Exception)
            {
                return new Tuple<bool, TimeSpan>(false, new TimeSpan(0));
            }
        }

        /// <summary>
        /// Returns null when ffmpeg's output has no matching audio line or when anything throws.
        /// </summary>
        public static AudioInfo GetAudioInfo(string sourceFile)
        {
            try
            {
                string ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
                using (Process p = new())
                {
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.FileName = ffmpegPath;
                    p.StartInfo.Arguments = $"-i \"{sourceFile}\"";  // 必须设置ffmpeg.exe路径，这样才能执行ffmpeg命令
                    p.Start();
                    StreamReader reader = p.StandardError;//截取输出流
                    // 流读到结尾
                    string outPut = reader.ReadToEnd();
                    p.WaitForExit();//等待转换完毕
                    // Kept as the "hh:mm:ss" text without the fraction.
                    string duration = outPut.Substring(outPut.IndexOf("Duration: ") + "Duration: ".Length, "00:00:00".Length);
                    Regex regex;
                    // The comparison is case-sensitive, so ".FLAC" takes the other pattern.
                    if (Path.GetExtension(sourceFile) == ".flac")
                    {
                        // The FLAC pattern has no bit-rate group, so Groups[5] is then empty and
                        // AudioBitRate ends up as an empty string.
                        regex = new Regex(@"Audio:\s*([^\s]+)\s*\(*[^\)]*\)*,\s*(\d+)\s*Hz,\s*([^,]+),\s*([^,]+)");
                    }
                    else
                    {
                        //Stream #0:0(jpn): Audio: aac (LC) (mp4a / 0x6134706D), 44100 Hz, fltp, 128 kb/s (default)
                        regex = new Regex(@"Audio:\s*([^\s]+)\s*\(*[^\)]*\)*,\s*(\d+)\s*Hz,\s*([^,]+),\s*([^,]+),\s*([^,]+)\skb/s");
                    }
                    Match match = regex.Match(outPut);
                    if (match.Success)
                    {
                        FileInfo fileInfo = new FileInfo(sourceFile);
                        AudioInfo audio = new AudioInfo();
                        audio.FilePath = sourceFile;
                        audio.FileName = fileInfo.Name;
                        // 1048576 is 1024 × 1024; a 3,145,728-byte file becomes "3.00M".
                        audio.FileSize = (fileInfo.Length / 1048576.00).ToString("f2") + "M";
                        audio.FileExtension = Path.GetExtension(sourceFile).TrimStart('.');
                        audio.AudioDuration = duration;
                        audio.AudioDecodeFormat = match.Groups[1].ToString();
                        audio.AudioSampleRate = match.Groups[2].ToString();
                        audio.AudioBitRate = match.Groups[5].ToString();
                        return audio;
                    }

                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
