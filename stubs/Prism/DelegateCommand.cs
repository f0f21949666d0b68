// Stand-in for Microsoft.Practices.Prism.Commands.DelegateCommand (Prism 4): an ICommand that runs
// the given action; only the members that PAY.Client calls.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Drops handlers, so this event never fires; Prism keeps them and raises it on
        /// RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => _execute(parameter);

        void ICommand.Execute(object parameter) => _execute(parameter == null ? default(T) : (T)parameter);
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute) : base(o => execute()) { }

        public void Execute() => Execute(null);
    }
}
