/*
 * Adds an app's name, path and trust level to the shared rule id, action state and blocked-once
 * flag.
 */
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList
{
    internal interface IRuleActionContainer : IRuleActionContainerBase
    {
        string Name { get; }
        string AppPath { get; }
        TrustLevel TrustLevel { get; }
    }
}
