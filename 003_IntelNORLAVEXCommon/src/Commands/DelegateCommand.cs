/*
 * Adapts a pair of delegates to ICommand: Execute forwards its parameter to the action, and
 * CanExecute evaluates the predicate, remembers the answer and raises CanExecuteChanged only when
 * that answer differs from the remembered one.
 */
using System;
using System.Windows.Input;

namespace Intel.NORLAVEX.Common.Commands
{
    public class DelegateCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _executeAction;
        /// <summary>
        /// Starts false, so a first CanExecute that returns true raises CanExecuteChanged, while a
        /// first false does not.
        /// </summary>
        private bool _canExecuteCache;

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            bool temp = _canExecute(parameter);

            if (_canExecuteCache != temp)
            {
                _canExecuteCache = temp;

                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, new EventArgs());
                }
            }

            return _canExecuteCache;
        }

        public void Execute(object parameter)
        {
            _executeAction.Invoke(parameter);
        }
    }
}
