using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    /// <summary>
    /// Starts its task on a thread-pool thread and returns at once; while that task is still
    /// running, further executions are ignored, so a double click dispatches only once.
    /// </summary>
    public sealed class InvokeOnceAsyncCommand : DelegateCommandBase
    {
        private readonly ITaskRunner _taskRunner;
        private readonly Func<Task> _executeMethod;
        private int _isExecuting;

        public InvokeOnceAsyncCommand(ITaskRunner taskRunner, Func<Task> executeMethod)
        {
            _taskRunner = taskRunner;
            _executeMethod = executeMethod;
        }

        /// <summary>
        /// Creates the command into the field on first use and returns the stored one afterwards.
        /// </summary>
        public static InvokeOnceAsyncCommand GetOrCreate(ref InvokeOnceAsyncCommand command, ITaskRunner taskRunner,
            Func<Task> executeMethod)
        {
            return command ?? (command = new InvokeOnceAsyncCommand(taskRunner, executeMethod));
        }

        protected override bool CanExecute(object parameter)
        {
            return true;
        }

        protected override void Execute(object parameter)
        {
            if (Interlocked.Exchange(ref _isExecuting, 1) == 1)
            {
                return;
            }

            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                try
                {
                    await _executeMethod();
                }
                finally
                {
                    Interlocked.Exchange(ref _isExecuting, 0);
                }
            });
        }
    }
}
