using System;
using System.Windows.Input;

namespace SafetyScan.Services
{
    /// <summary>
    /// A command that always can run and passes its parameter to the action as T.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> _Execute;

        public DelegateCommand(Action<T> execute)
        {
            _Execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _Execute((T)parameter);
    }
}
