/*
 * Allows only one user engagement flow to be active at a time. A flow claims the slot with
 * TryEnterFlow and releases it with ExitFlow, and both run under one lock.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IUserEngagementFlowRegulator))]
    public sealed class UserEngagementFlowRegulator : IUserEngagementFlowRegulator
    {
        private readonly object _lock = new object();
        private UserEngagementFlow? _currentFlow;

        public bool TryEnterFlow(UserEngagementFlow flow)
        {
            lock (_lock)
            {
                // While any flow is active, every entry is refused, including a repeat entry by
                // the flow that already holds the slot.
                if (_currentFlow != null)
                {
                    return false;
                }

                _currentFlow = flow;
                return true;
            }
        }

        public void ExitFlow(UserEngagementFlow flow)
        {
            lock (_lock)
            {
                if (_currentFlow == null)
                {
                    return;
                }

                // Only the flow that holds the slot can clear it; an exit by any other flow is
                // ignored.
                if (_currentFlow.Equals(flow))
                {
                    _currentFlow = null;
                }
            }
        }
    }
}
