// Stand-in for MvvmCross commands.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;
        public MvxCommand(Action execute) => _execute = execute;
        /// <summary>
        /// Handlers added here are dropped and the event is never raised; MvvmCross commands raise
        /// CanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute() => _execute();
        public void Execute(object parameter) => _execute();
    }

    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Action<T> _execute;
        public MvxCommand(Action<T> execute) => _execute = execute;
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute() => _execute(default);
        public void Execute(object parameter) => _execute((T)parameter);
    }

    public class MvxAsyncCommand : IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        public MvxAsyncCommand(Func<Task> execute) => _execute = execute;
        public event EventHandler CanExecuteChanged { add { } remove { } }
        /// <summary>
        /// Always true, even while a run is still going, whereas MvvmCross's async command by
        /// default refuses a second concurrent run.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute() => _ = ExecuteAsync();
        public void Execute(object parameter) => Execute();
        public Task ExecuteAsync(object parameter = null) => _execute();
    }
}
