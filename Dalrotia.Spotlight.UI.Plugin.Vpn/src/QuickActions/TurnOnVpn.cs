/*
 * Adds a "turn on VPN" quick action to the dashboard, exported to the container as IQuickAction.
 * It gives QuickActionBase a title localization key, an icon resource, an availability check and
 * an app command name. The dispatcher and task runner it receives go straight to the base class.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.QuickActions;
using Dalrotia.Spotlight.UI.Plugin.Interface;
using DryIocAttributes;
using IContainer = DryIoc.IContainer;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions
{
    [ExportEx(typeof(IQuickAction))]
    public class TurnOnVpn : QuickActionBase
    {
        private readonly IFeatureSet _featureSet;
        private readonly IVpnApp _vpnApp;

        public override string TitleLocId => "DashboardQuickActionTurnOnVpn";
        public override string IconResourceName => "imgTurmOnVpnStroke";
        /// <summary>
        /// The action shows only when the Vpn feature is in the feature set and the VPN app is
        /// installed; because &amp;&amp; short-circuits, IsInstalled is not called when the feature
        /// is unavailable.
        /// </summary>
        public override bool IsAvailable =>
            _featureSet.IsAvailable(Feature.Vpn) && _vpnApp.IsInstalled();
        protected override string AppCommandName => "TurnOnVpnCommand";
        public TurnOnVpn(IAppCommandsDispatcher appCommandsDispatcher, IFeatureSet featureSet, IVpnApp vpnApp, ITaskRunner taskRunner):base(appCommandsDispatcher, taskRunner)
        {
            _featureSet = featureSet;
            _vpnApp = vpnApp;
        }
    }
}
