using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

// The programs' view models refresh their commands through CommandManager.InvalidateRequerySuggested
// (nVe's model timer and toolbar) or not at all (obveMex's status), and the toolkit's RelayCommand
// re-evaluates CanExecute only on NotifyCanExecuteChanged. These commands also re-evaluate it
// whenever WPF's CommandManager suggests it. They stand in namespace nVe, so the programs' code,
// which imports CommunityToolkit.Mvvm.Input, binds to them first.
namespace nVe
{
    public sealed class RelayCommand : IRelayCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;
        private EventHandler _notified;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; _notified += value; }
            remove { CommandManager.RequerySuggested -= value; _notified -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute();

        public void NotifyCanExecuteChanged() => _notified?.Invoke(this, EventArgs.Empty);
    }

    public sealed class RelayCommand<T> : IRelayCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;
        private EventHandler _notified;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; _notified += value; }
            remove { CommandManager.RequerySuggested -= value; _notified -= value; }
        }

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        /// <summary>
        /// As the toolkit's command: null for a value type cannot execute.
        /// </summary>
        public bool CanExecute(object parameter) => (parameter is T || parameter == null && default(T) == null) && CanExecute((T)parameter);

        public void Execute(T parameter) => _execute(parameter);

        public void Execute(object parameter) => Execute((T)parameter);

        public void NotifyCanExecuteChanged() => _notified?.Invoke(this, EventArgs.Empty);
    }
}
