/*
 * Wraps an action and an optional predicate as an ICommand; CanExecute and Execute both ignore
 * their parameter.
 */
using System;
using System.Windows.Input;

namespace CyvaRia
{
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Without a predicate the command can always run.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => execute();

        /// <summary>
        /// Nothing else raises CanExecuteChanged, so callers must call this when the predicate's
        /// answer may change.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
