/*
 * Win32 user32 imports for restoring a window and making it the foreground window; App.OnStartup
 * uses both to raise an already running instance.
 */
using System;
using System.Runtime.InteropServices;

// ReSharper disable StringLiteralTypo

namespace AudioClips.DeskTop.NF.Help
{
    public class TopMostTool
    {
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(IntPtr hWnd);
    }
}
