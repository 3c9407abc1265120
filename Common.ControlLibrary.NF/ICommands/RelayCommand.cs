/*
 * Generic ICommand that casts the command parameter to T before calling the execute and optional
 * can-execute delegates, leaving requeries to WPF's CommandManager.
 */
using System;
using System.Windows.Input;

namespace Common.ControlLibrary.ICommands
{
    /// <summary>
    /// A command that hands its parameter, cast to T, to the given action.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go straight onto RequerySuggested, so WPF asks CanExecute again on its own
            // input events.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// With no predicate the command is always enabled; a parameter that is not a T throws
        /// InvalidCastException.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke((T)parameter) ?? true;

        public void Execute(object parameter) => _execute((T)parameter);
    }
}
