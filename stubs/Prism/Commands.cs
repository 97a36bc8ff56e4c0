// Stand-in for Prism 5's Microsoft.Practices.Prism.Commands (DelegateCommand, DelegateCommand<T>, CompositeCommand),
// which no registry serves. Only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, x => true) { }

        /// <summary>
        /// Unlike Prism 5, which throws InvalidCastException here when T is a value type other than
        /// Nullable&lt;T&gt;, this stub accepts any T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null) throw new ArgumentNullException(nameof(executeMethod));
            _execute = executeMethod;
            _canExecute = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) { return _canExecute(parameter); }

        public void Execute(T parameter) { _execute(parameter); }

        public void RaiseCanExecuteChanged() { CanExecuteChanged?.Invoke(this, EventArgs.Empty); }

        bool ICommand.CanExecute(object parameter) { return CanExecute(Cast(parameter)); }

        void ICommand.Execute(object parameter) { Execute(Cast(parameter)); }

        private static T Cast(object parameter) { return parameter == null ? default(T) : (T)parameter; }
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod()) { }

        public bool CanExecute() { return CanExecute(null); }

        public void Execute() { Execute(null); }
    }

    /// <summary>Executes every registered command; can execute when all of them can.</summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public IList<ICommand> RegisteredCommands { get { return _commands.ToList(); } }

        /// <summary>
        /// A command registered twice is simply added again here, unlike Prism, which throws
        /// InvalidOperationException.
        /// </summary>
        public void RegisterCommand(ICommand command)
        {
            if (command == this) throw new ArgumentException("A composite command cannot register itself.");
            _commands.Add(command);
            command.CanExecuteChanged += OnChildCanExecuteChanged;
            OnChildCanExecuteChanged(command, EventArgs.Empty);
        }

        public void UnregisterCommand(ICommand command)
        {
            if (_commands.Remove(command)) command.CanExecuteChanged -= OnChildCanExecuteChanged;
        }

        public bool CanExecute(object parameter)
        {
            return _commands.Count > 0 && _commands.All(c => c.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (ICommand command in _commands.ToList()) command.Execute(parameter);
        }

        private void OnChildCanExecuteChanged(object sender, EventArgs e) { CanExecuteChanged?.Invoke(this, e); }
    }
}
