using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Common.Commands
{
    /// <summary>
    /// Runs the tracking action (a telemetry click) and then the wrapped command on every
    /// execution. CanExecute and CanExecuteChanged are those of the wrapped command.
    /// </summary>
    public sealed class TrackedCommand : ICommand
    {
        private readonly Action _track;
        private readonly ICommand _command;

        public TrackedCommand(Action track, ICommand command)
        {
            _track = track;
            _command = command;
        }

        public static TrackedCommand Create(Action track, Action execute)
        {
            return new TrackedCommand(track, new DelegateCommand(execute));
        }

        public static TrackedCommand Create(Action track, ICommand command)
        {
            return new TrackedCommand(track, command);
        }

        public static TrackedCommand CreateAsync(Action track, Func<Task> execute)
        {
            return new TrackedCommand(track, new AsyncCommand(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            add => _command.CanExecuteChanged += value;
            remove => _command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter)
        {
            return _command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _track();
            _command.Execute(parameter);
        }
    }
}
