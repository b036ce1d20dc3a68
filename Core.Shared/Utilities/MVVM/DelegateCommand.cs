using System;
using System.Windows.Input;

namespace Core.Shared.Utilities.MVVM
{
    /// <summary>
    /// Command that calls the given delegates; the parameter is not used.
    /// </summary>
    public sealed class DelegateCommand : ICommand
    {
        #region Properties

        private Action ExecuteAction { get; }

        private Func<bool> CanExecuteFunction { get; }

        public event EventHandler CanExecuteChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="execute">Runs on Execute.</param>
        /// <param name="canExecute">Tells whether the command can run; null means always.</param>
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            ExecuteAction = execute;
            CanExecuteFunction = canExecute;
        }

        #endregion

        #region Interface

        public bool CanExecute(object parameter)
        {
            return CanExecuteFunction?.Invoke() ?? true;
        }

        /// <summary>
        /// Runs the action when CanExecute allows it.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                ExecuteAction();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
