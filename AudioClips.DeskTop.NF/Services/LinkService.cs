using System.Diagnostics;

namespace AudioClips.Desktop.Services
{
    /// <summary>
    /// Opens links (web, mail, phone, store) with the shell.
    /// </summary>
    public class LinkService
    {
        public void Link(string uri)
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
