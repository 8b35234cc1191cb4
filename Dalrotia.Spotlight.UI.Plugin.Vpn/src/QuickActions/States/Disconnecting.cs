/*
 * Quick action state shown while the VPN is disconnecting; it shows a turn-on label and no error.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
    internal sealed class Disconnecting : IState
    {
        public ILabel Description => new Label("VpnQuickActionDescriptionDisconnecting", "VpnQuickActionDescriptionDisconnecting");

        public ILabel Command => new Label("VpnQuickActionDescriptionTurnOn", "VpnQuickActionDescriptionTurnOn");

        public bool HasError => false;

        public override bool Equals(object obj)
        {
            return obj is Disconnecting;
        }

        /// <summary>
        /// All instances are equal, so a constant hash agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
