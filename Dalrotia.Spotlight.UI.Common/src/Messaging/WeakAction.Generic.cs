/*
 * Extends WeakAction with an action that takes one argument, and holds the target only through the
 * base weak reference.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Messaging
{
    public class WeakAction<T> : WeakAction, IExecuteWithObject
    {
        private readonly Action<T> _action;

        public WeakAction(object target, Action<T> action) : base(target, null)
        {
            _action = action;
        }

        public new Action<T> Action => _action;

        /// <summary>
        /// Hides the base Execute. Through a WeakAction reference, the base version runs instead,
        /// with its null action, and does nothing.
        /// </summary>
        public new void Execute()
        {
            if (_action != null && IsAlive)
            {
                _action(default(T));
            }
        }

        public void Execute(T parameter)
        {
            if (_action != null && IsAlive)
            {
                _action(parameter);
            }
        }

        public void ExecuteWithObject(object parameter)
        {
            // An object that is not a T makes this cast throw.
            var tParam = (T)parameter;
            Execute(tParam);
        }
    }
}
