using AudioClips.DeskTop.NF.Models;

namespace AudioClips.DeskTop.NF.Help
{
    public static class ConstantHelper
    {
        /// <summary>
        /// The app's name, version and package name.
        /// </summary>
        public static AppInfo SystemInfo { get; } = new AppInfo();
    }
}
