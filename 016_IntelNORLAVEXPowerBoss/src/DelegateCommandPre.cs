/*
 * An ICommand that forwards CanExecute and Execute to the predicate and action passed to its
 * constructor.
 */
using System;
using System.Windows.Input;

namespace Intel.NORLAVEX.PowerBoss
{
    /// <summary>
    /// Wraps around delegate methods for execution
    /// </summary>
    public class DelegateCommandPre : ICommand
    {
        private Predicate<object> canExecute; private Action<object> execute;
        /// <summary>
        /// The chained parameterless constructor does nothing, and both delegates are stored as
        /// given with no null check.
        /// </summary>
        public DelegateCommandPre(Predicate<object> _canexecute, Action<object> _execute) : this()
        {
            canExecute = _canexecute;
            execute = _execute;
        }
        public DelegateCommandPre()
        {
        }
        public bool CanExecute(object parameter)
        {
            // A null predicate makes the command always enabled.
            return canExecute == null || canExecute(parameter);
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            // This calls the action without consulting canExecute, so any gating relies on callers
            // checking CanExecute first.
            execute(parameter);
        }
    }
}
