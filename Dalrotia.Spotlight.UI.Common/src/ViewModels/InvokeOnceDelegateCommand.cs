using System;
using System.Threading;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    /// <summary>
    /// A DelegateCommand that runs its action at most once at a time: an Execute that arrives
    /// while the action is still running (a second click handled from inside the first one, for
    /// example while a dialog pumps messages) is ignored.
    /// </summary>
    public class InvokeOnceDelegateCommand : DelegateCommand
    {
        private int _isExecuting;

        public InvokeOnceDelegateCommand(Action executeMethod)
            : base(executeMethod)
        {
        }

        public InvokeOnceDelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
        }

        protected override void Execute(object parameter)
        {
            if (Interlocked.Exchange(ref _isExecuting, 1) == 1)
            {
                return;
            }

            try
            {
                base.Execute(parameter);
            }
            finally
            {
                Interlocked.Exchange(ref _isExecuting, 0);
            }
        }
    }

    /// <summary>
    /// The parameter form of InvokeOnceDelegateCommand.
    /// </summary>
    public class InvokeOnceDelegateCommand<T> : DelegateCommand<T>
    {
        private int _isExecuting;

        public InvokeOnceDelegateCommand(Action<T> executeMethod)
            : base(executeMethod)
        {
        }

        public InvokeOnceDelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
        }

        protected override void Execute(object parameter)
        {
            if (Interlocked.Exchange(ref _isExecuting, 1) == 1)
            {
                return;
            }

            try
            {
                base.Execute(parameter);
            }
            finally
            {
                Interlocked.Exchange(ref _isExecuting, 0);
            }
        }
    }
}
