/*
 * Quick action state shown while the VPN is connected, offering to turn it off, with no error
 * flag.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
    internal sealed class Connected : IState
    {
        public ILabel Description => new Label("VpnQuickActionDescriptionTurnedOn", "VpnQuickActionDescriptionTurnedOn");

        public ILabel Command => new Label("VpnQuickActionDescriptionTurnOff", "VpnQuickActionDescriptionTurnOff");

        public bool HasError => false;

        public override bool Equals(object obj)
        {
            return obj is Connected;
        }

        /// <summary>
        /// All instances are equal, so a constant hash stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
