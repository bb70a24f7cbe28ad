/*
 * Wraps an action and an optional predicate as a WPF ICommand, casting the command parameter to T
 * before calling either one.
 */
using System;
using System.Windows.Input;

namespace SybeVo.ViewModel
{
    /// <summary>
    /// ラムダ式から作るコマンド
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested, so WPF asks CanExecute
            // again on its own requery events; the command never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command is always enabled. The cast throws if the
            // parameter is not a T, or if it is null while T is a value type.
            return this.canExecute == null || this.canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            this.execute((T)parameter);
        }
    }
}
