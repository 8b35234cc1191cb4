/*
 * Quick action state shown while a connection is being made; it shows a turn-off label and no
 * error.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
    internal sealed class Connecting : IState
    {
        public ILabel Description => new Label("VpnQuickActionDescriptionConnecting", "VpnQuickActionDescriptionConnecting");

        public ILabel Command => new Label("VpnQuickActionDescriptionTurnOff", "VpnQuickActionDescriptionTurnOff");

        public bool HasError => false;

        public override bool Equals(object obj)
        {
            return obj is Connecting;
        }

        /// <summary>
        /// All instances are equal, so one constant hash matches Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
