/*
 * Keeps a key-to-URI map and a stack of visited keys: NavigateTo pushes a key and shows it, GoBack
 * pops and shows the new top, and Show finds the main window's frame afresh on each call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AudioClips.Desktop.Interfaces;

namespace AudioClips.Desktop.Services
{
    /// <summary>
    /// Drives the Frame MainWindowFrame of the main window.
    /// </summary>
    public class FrameNavigationService : IFrameNavigationService
    {
        private readonly Dictionary<string, Uri> _pagesByKey = new Dictionary<string, Uri>();
        private readonly Stack<string> _history = new Stack<string>();

        /// <summary>
        /// Null before the first navigation.
        /// </summary>
        public string CurrentPageKey => _history.Count > 0 ? _history.Peek() : null;

        public void Configure(string key, Uri pageType)
        {
            // Registering a key again replaces its URI.
            _pagesByKey[key] = pageType;
        }

        public void NavigateTo(string pageKey)
        {
            _history.Push(pageKey);
            Show(pageKey);
        }

        /// <summary>
        /// Goes back to the previous page; the first page stays.
        /// </summary>
        public void GoBack()
        {
            // With one entry or none the stack is left alone, so the first page cannot be popped.
            if (_history.Count > 1)
            {
                _history.Pop();
                Show(_history.Peek());
            }
        }

        private void Show(string pageKey)
        {
            // Nothing is shown when there is no main window or no Frame of that name.
            if (Application.Current.MainWindow?.FindName("MainWindowFrame") is Frame frame)
            {
                // A key never passed to Configure throws KeyNotFoundException here.
                frame.Source = _pagesByKey[pageKey];
            }
        }
    }
}
