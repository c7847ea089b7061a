using System;
using System.Windows.Input;

namespace LANTARIAControls.Helpers
{
    /// <summary>
    /// Command of the view models' buttons: runs the given action; WPF asks the predicate again
    /// whenever the command manager requeries.
    /// </summary>
    public class BaseCommand : ICommand
    {
        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;

        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
