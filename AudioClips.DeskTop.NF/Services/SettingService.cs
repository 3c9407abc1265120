using System;
using System.Linq;

namespace AudioClips.Desktop.Services
{
    /// <summary>
    /// The program's settings; a change of language is announced through LanguageChangedHandler.
    /// </summary>
    public class SettingService
    {
        /// <summary>
        /// The languages that have a dictionary under /Languages/; the first is the fallback.
        /// </summary>
        private static readonly string[] Languages = { "zh-CN" };

        public static SettingService Instance { get; } = new SettingService();

        public event Action<string> LanguageChangedHandler;

        private string _language;
        /// <summary>
        /// Only a language that has a dictionary is taken; any other falls back to zh-CN.
        /// </summary>
        public string Language
        {
            get => _language;
            set
            {
                _language = Languages.Contains(value) ? value : Languages[0];
                LanguageChangedHandler?.Invoke(_language);
            }
        }
    }
}
