/*
 * Gives clients the current remediation status on request and relays remediation status changes to
 * them. GetStatus wraps the component's status in a succeeded response. Each StatusChanged from
 * the remediation component is re-sent through SendEvent under the StatusChanged name.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IRemediationServiceHost), IfAlreadyExported.NotRegisterDefault)]
    public class RemediationServiceHost : HostBaseService, IRemediationServiceHost
    {
        private readonly IRemediation _remediation;

        public RemediationServiceHost(IHostCommunicationService communicationService, IRemediation remediation)
            : base(communicationService)
        {
            _remediation = remediation;
            // Subscribed for this host's lifetime, so every remediation status change is
            // forwarded.
            _remediation.StatusChanged += OnRemediationStatusChanged;
        }

        protected override Type ClientServiceType => typeof(IRemediationServiceClient);

        public event EventHandler<RemediationStatusEventArgs> StatusChanged;

        public RemediationResponse GetStatus()
        {
            var result = _remediation.GetStatus();
            return new RemediationResponse
            {
                Response = EResponse.Succeeded,
                Status = result
            };
        }

        private void OnRemediationStatusChanged(object sender, RemediationStatusEventArgs e)
        {
            // Only Status is copied into the new args sent to clients.
            SendEvent(nameof(StatusChanged), new RemediationStatusEventArgs()
            {
                Status = e.Status
            });
        }
    }
}
