/*
 * Forwards license activation status changes to connected clients through the communication
 * service held by the base host. Both raise methods send the event by its name with empty
 * arguments to the ILoginStatusServiceClient side. The same instance is exported both as the host
 * and as the notifier that other code calls.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing
{
	[ExportEx(typeof(ILoginStatusServiceHost))]
    [ExportEx(typeof(ILoginStatusNotifier))]
    internal class LoginStatusServiceHost : HostBaseService, ILoginStatusServiceHost, ILoginStatusNotifier
    {
        public LoginStatusServiceHost(IHostCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type ClientServiceType => typeof(ILoginStatusServiceClient);

        /// <summary>
        /// These events are never invoked in this class; the raise methods pass their names via
        /// nameof, which keeps the sent name in step if an event is renamed.
        /// </summary>
        public event EventHandler<EventArgs> LicenseActivationFailed;
        public event EventHandler<EventArgs> LicenseActivationStatusReset;

        public void RaiseLicenseActivationFailed()
        {
            SendEventWithArgs(nameof(LicenseActivationFailed), EventArgs.Empty);
        }

        public void RaiseLicenseActivationStatusReset()
        {
            SendEventWithArgs(nameof(LicenseActivationStatusReset), EventArgs.Empty);
        }

        public DefaultResponse Connect()
        {
            // Connect does nothing beyond returning success.
            return DefaultResponse.Ok;
        }
    }
}
