using System;
using System.IO;
using NAudio.MediaFoundation;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace NAudioService.Shared.Models
{
    /// <summary>
    /// Writes samples to a file in the format of its extension.
    /// </summary>
    internal static class AudioWriter
    {
        /// <summary>
        /// WAV through the wave writer, MP3 through Media Foundation (Windows only); false for any
        /// other extension.
        /// </summary>
        public static bool Write(ISampleProvider provider, string targetPath)
        {
            switch (Path.GetExtension(targetPath).ToLowerInvariant())
            {
                case ".wav":
                    WaveFileWriter.CreateWaveFile16(targetPath, provider);
                    return true;
                case ".mp3":
                    MediaFoundationApi.Startup();
                    MediaFoundationEncoder.EncodeToMp3(new SampleToWaveProvider16(provider), targetPath);
                    return true;
                default:
                    return false;
            }
        }
    }
}
