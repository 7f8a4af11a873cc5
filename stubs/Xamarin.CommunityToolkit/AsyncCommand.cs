// Stand-in for Xamarin.CommunityToolkit's ObjectModel: the async commands the view models use.
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);

        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Runs an async method as a command. With allowsMultipleExecutions false, CanExecute is false
    /// while a run is going on and a second execution in that time does nothing.
    /// </summary>
    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        private readonly Func<T, Task> _Execute;
        private readonly Func<bool> _CanExecute;
        private readonly bool _AllowsMultipleExecutions;
        private int _Running;

        public AsyncCommand(Func<T, Task> execute, Func<bool> canExecute = null, bool allowsMultipleExecutions = true)
        {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _CanExecute = canExecute;
            _AllowsMultipleExecutions = allowsMultipleExecutions;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => (_AllowsMultipleExecutions || _Running == 0) && (_CanExecute?.Invoke() ?? true);

        // As in the toolkit, an exception from the command is not caught here.
        public async void Execute(object parameter) => await ExecuteAsync((T)parameter);

        public async Task ExecuteAsync(T parameter)
        {
            if (!_AllowsMultipleExecutions && _Running > 0)
                return;
            _Running++;
            if (!_AllowsMultipleExecutions)
                RaiseCanExecuteChanged();
            try
            {
                await _Execute(parameter);
            }
            finally
            {
                _Running--;
                if (!_AllowsMultipleExecutions)
                    RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class AsyncCommand : AsyncCommand<object>, IAsyncCommand
    {
        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowsMultipleExecutions = true)
            : base(_ => execute(), canExecute, allowsMultipleExecutions)
        {
        }

        public Task ExecuteAsync() => ExecuteAsync(null);
    }
}
