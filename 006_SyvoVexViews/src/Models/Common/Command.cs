/*
 * Wraps delegates as a WPF ICommand: Execute calls the supplied action, and CanExecute returns
 * true whenever no predicate was given.
 */
using System;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Common
{
    public class Command : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Handlers attach to the global CommandManager.RequerySuggested event, so WPF re-queries
        /// CanExecute on its own input events; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
