/*
 * Reports whether an existing file can be opened read-write through the Win32 _lopen call,
 * treating any failed open as the file being in use.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Common.Utilities.Helpers
{
    public class FileHelper
    {
        private const int HFILE_ERROR = -1;
        private const int OF_READWRITE = 2;
        private const int OF_SHARE_DENY_NONE = 0x40;

        [DllImport("kernel32.dll")]
        private static extern int _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        #region Open File Extensions
        public static bool? IsFileBeingUsed(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // Null separates a missing file from the true and false answers.
                return null;
            }
            var handle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);

            if (handle == HFILE_ERROR)
            {
                return true;
            }
            // Closes the probe handle so the check itself leaves the file unlocked.
            CloseHandle(new IntPtr(handle));
            return false;
        }

        #endregion
    }
}
