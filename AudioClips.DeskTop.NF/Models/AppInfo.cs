/*
 * Holds the app's identity and analytics settings as settable properties, each starting from a
 * fixed default that callers may overwrite.
 */
using GoogleAnalysis.Shared;

namespace AudioClips.DeskTop.NF.Models
{
    public class AppInfo
    {
        public string Version { get; set; } = "3.3.1";
        public string Name { get; set; } = "音频剪辑";
        public string PackName { get; set; } = "windows.torlavex.audioclips";
        public string tld { get; set; } = "YOUR_TRACKING_ID";
        public DataServicesPlatform Platform { get; set; } = DataServicesPlatform.Tencent;
    }
}
