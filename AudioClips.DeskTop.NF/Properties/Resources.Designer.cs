namespace AudioClips.DeskTop.NF.Properties
{
    /// <summary>
    /// Typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
            => resourceMan ??= new global::System.Resources.ResourceManager("AudioClips.DeskTop.NF.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Dialog filter of the formats the audio engine opens, one lower-case pattern an entry.
        /// </summary>
        internal static string OpenFileType => ResourceManager.GetString("OpenFileType", Culture);

        /// <summary>
        /// Dialog filter for format conversion and accompaniment extraction.
        /// </summary>
        internal static string OpenAudioFileType => ResourceManager.GetString("OpenAudioFileType", Culture);

        /// <summary>
        /// Dialog filter for audio extraction.
        /// </summary>
        internal static string OpenVideoFileType => ResourceManager.GetString("OpenVideoFileType", Culture);

        /// <summary>
        /// Dialog filter of the formats a clip or merge is saved in.
        /// </summary>
        internal static string SaveFileType => ResourceManager.GetString("SaveFileType", Culture);

        internal static global::System.Drawing.Bitmap storelogo1 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("storelogo1", Culture);

        internal static global::System.Drawing.Bitmap Clips => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Clips", Culture);

        internal static global::System.Drawing.Bitmap Merge => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Merge", Culture);
    }
}
