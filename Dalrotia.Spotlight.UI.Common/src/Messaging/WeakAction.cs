/*
 * Pairs an action with a weak reference to its target, so holding the action does not keep the
 * target alive. Execute runs the action only while the target is alive.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Messaging
{
    public class WeakAction
    {
        private readonly Action _action;

        public WeakAction(object target, Action action)
        {
            _reference = new WeakReference(target);
            _action = action;
        }

        public Action Action => _action;

        public bool IsAlive => _reference?.IsAlive == true;

        public object Target => _reference?.Target;
        private WeakReference _reference;

        public void Execute()
        {
            if (_action != null && IsAlive)
            {
                _action();
            }
        }

        public void MarkForDeletion()
        {
            // After this, IsAlive is false and Target is null, so Execute never runs the action
            // again.
            _reference = null;
        }
    }
}
