// Replacement for the HandyControl dialog host, which no registry serves: only the members that
// the program calls. The content is shown in a window owned by the main window.
using System.Windows;

namespace HandyControl.Controls
{
    public class Dialog
    {
        public Window Window { get; }

        public object Content => Window.Content;

        private Dialog(Window window)
        {
            Window = window;
        }

        /// <summary>
        /// Shows a new T. The token names the host in HandyControl; here every dialog gets its own window.
        /// </summary>
        public static Dialog Show<T>(string token = "") where T : new() => Show(new T(), token);

        public static Dialog Show(object content, string token = "")
        {
            var owner = Application.Current?.MainWindow;
            var window = new Window
            {
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Title = owner?.Title,
            };
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }
            window.Show();
            return new Dialog(window);
        }
    }
}
