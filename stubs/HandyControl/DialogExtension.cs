// Replacement for the HandyControl dialog extensions, which no registry serves: only the members
// that the program calls.
using System;
using System.Threading.Tasks;
using System.Windows;
using HandyControl.Controls;

namespace HandyControl.Tools.Extension
{
    /// <summary>
    /// A dialog's view model: its Result is the dialog's answer, and CloseAction closes the dialog.
    /// </summary>
    public interface IDialogResultable<T>
    {
        T Result { get; set; }

        Action CloseAction { get; set; }
    }

    public static class DialogExtension
    {
        /// <summary>
        /// Hands the content's view model to configure.
        /// </summary>
        public static Dialog Initialize<TViewModel>(this Dialog dialog, Action<TViewModel> configure)
        {
            if ((dialog.Content as FrameworkElement)?.DataContext is TViewModel viewModel)
            {
                configure?.Invoke(viewModel);
            }
            return dialog;
        }

        /// <summary>
        /// Completes with the view model's Result when its CloseAction runs or the window closes.
        /// </summary>
        public static Task<TResult> GetResultAsync<TResult>(this Dialog dialog)
        {
            var source = new TaskCompletionSource<TResult>();
            var resultable = (dialog.Content as FrameworkElement)?.DataContext as IDialogResultable<TResult>;
            if (resultable != null)
            {
                resultable.CloseAction = dialog.Window.Close;
            }
            dialog.Window.Closed += (sender, e) => source.TrySetResult(resultable != null ? resultable.Result : default);
            return source.Task;
        }
    }
}
