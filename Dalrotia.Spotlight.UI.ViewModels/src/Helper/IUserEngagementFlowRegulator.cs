/*
 * Regulates the registration and upsell flows. TryEnterFlow reports whether a flow may be entered,
 * and ExitFlow signals that it has been left.
 */
using Dalrotia.Spotlight.Core.Reactive;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public enum UserEngagementFlow
    {
        Registration,
        Upsell
    }

    public interface IUserEngagementFlowRegulator
    {
        bool TryEnterFlow(UserEngagementFlow flow);
        void ExitFlow(UserEngagementFlow flow);
    }
}
