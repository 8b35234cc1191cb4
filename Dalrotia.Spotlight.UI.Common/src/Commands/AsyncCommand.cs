using System;
using System.Threading.Tasks;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Common.Commands
{
    /// <summary>
    /// A DelegateCommand whose work is a task. Execute starts the task and awaits it on the
    /// context the command was executed on, so a failure comes back there as it would from a
    /// synchronous command.
    /// </summary>
    public class AsyncCommand : DelegateCommand
    {
        public AsyncCommand(Func<Task> executeMethod)
            : base(async () => await executeMethod())
        {
        }

        public AsyncCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(async () => await executeMethod(), canExecuteMethod)
        {
        }
    }

    /// <summary>
    /// The parameter form of AsyncCommand.
    /// </summary>
    public class AsyncCommand<T> : DelegateCommand<T>
    {
        public AsyncCommand(Func<T, Task> executeMethod)
            : base(async parameter => await executeMethod(parameter))
        {
        }

        public AsyncCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
            : base(async parameter => await executeMethod(parameter), canExecuteMethod)
        {
        }
    }
}
