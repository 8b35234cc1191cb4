/*
 * Inverts the VPN experiment status so that a stage can require the experiment to be off.
 */
using Dalrotia.Spotlight.Common.Utils.Experiments;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions
{
    /// <summary>
    /// Holds only while the VPN experiment is inactive.
    /// </summary>
    [Export(typeof(INoVpnExperimentCondition))]
    internal class NoVpnExperimentCondition : INoVpnExperimentCondition
    {
        private readonly IVpnExperimentStatus _vpnExperimentStatus;

        public NoVpnExperimentCondition(IVpnExperimentStatus vpnExperimentStatus)
        {
            _vpnExperimentStatus = vpnExperimentStatus;
        }

        /// <summary>
        /// Nothing is cached here, so a status change takes effect at the next evaluation.
        /// </summary>
        public bool IsMet()
        {
            return !_vpnExperimentStatus.IsActive();
        }
    }
}
