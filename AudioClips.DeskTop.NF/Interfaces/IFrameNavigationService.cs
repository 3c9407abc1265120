using System;

namespace AudioClips.Desktop.Interfaces
{
    /// <summary>
    /// Navigates the main window's frame between pages registered under keys.
    /// </summary>
    public interface IFrameNavigationService
    {
        string CurrentPageKey { get; }

        void Configure(string key, Uri pageType);

        void NavigateTo(string pageKey);

        void GoBack();
    }
}
