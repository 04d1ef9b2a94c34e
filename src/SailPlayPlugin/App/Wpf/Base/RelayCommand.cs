/*
 * ICommand built from delegates. A null canExecute means the command is always enabled, and
 * CanExecuteChanged rides on CommandManager.RequerySuggested, so command states refresh whenever
 * WPF requeries.
 */
using System;
using System.Windows.Input;

namespace SailPlayPlugin.App.Wpf.Base
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);
    }

    public class RelayCommand<T> : RelayCommand
    {
        /// <summary>
        /// Casts the parameter to T; a parameter of another type throws InvalidCastException.
        /// </summary>
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(obj => execute((T)obj), canExecute == null ? null : obj => canExecute((T)obj))
        {
        }
    }
}
