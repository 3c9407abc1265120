namespace AudioClips.DeskTop.NF.Properties
{
    /// <summary>
    /// The user's settings, saved between runs.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The chosen language; empty until the first start picks one.
        /// </summary>
        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string Language
        {
            get => (string)this[nameof(Language)];
            set => this[nameof(Language)] = value;
        }

        /// <summary>
        /// "1" until the clip page's first-run tip has been shown.
        /// </summary>
        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public string IsFirstClips
        {
            get => (string)this[nameof(IsFirstClips)];
            set => this[nameof(IsFirstClips)] = value;
        }

        /// <summary>
        /// "1" until the merge page's first-run tip has been shown.
        /// </summary>
        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public string IsFirstMerge
        {
            get => (string)this[nameof(IsFirstMerge)];
            set => this[nameof(IsFirstMerge)] = value;
        }
    }
}
