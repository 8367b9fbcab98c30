/*
 * Wraps a delegate as a WPF ICommand. CanExecuteChanged is routed to
 * CommandManager.RequerySuggested, so WPF queries CanExecute again on its own, for example after
 * input or focus changes, without the command raising the event itself.
 */
using System;
using System.Windows.Input;

namespace AlbeLix.Commands
{
    /// <summary>
    /// Command that runs the given action; without a predicate it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        { }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is rejected at construction, so Execute needs no null check.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always run; otherwise the predicate decides, using
            // the same parameter that Execute receives.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
