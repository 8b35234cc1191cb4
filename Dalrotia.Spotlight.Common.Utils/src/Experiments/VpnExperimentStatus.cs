/*
 * Reports the VPN experiment as active only when the VPN app is installed and the active
 * experiment has id "spotlightvpnadw" in group "test".
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Utils.Vpn;

namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    [Export(typeof(IVpnExperimentStatus))]
    public class VpnExperimentStatus : IVpnExperimentStatus
    {
        private readonly IVpnApp _vpnApp;
        private readonly IActiveExperiment _activeExperiment;

        [ImportingConstructor]
        public VpnExperimentStatus(IVpnApp vpnApp, IActiveExperiment activeExperiment)
        {
            _vpnApp = vpnApp;
            _activeExperiment = activeExperiment;
        }

        public bool IsActive() => _vpnApp.IsInstalled() && IsVpnExperimentActive();

        private bool IsVpnExperimentActive()
        {
            // Compared exactly, so letter case matters here, unlike the lower-cased checks of the
            // umbrella experiment.
            return _activeExperiment.Group == "test" && _activeExperiment.Id == "spotlightvpnadw";
        }
    }
}
