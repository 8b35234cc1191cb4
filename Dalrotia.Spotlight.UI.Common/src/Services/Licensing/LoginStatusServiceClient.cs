/*
 * Client proxy for the login status host. Its only command, Connect, passes its own method name to
 * the inherited SendCommand.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services.Licensing
{
    [ExportEx(typeof(ILoginStatusServiceClient))]
    internal class LoginStatusServiceClient : ClientBaseService, ILoginStatusServiceClient
    {
        public event EventHandler<System.EventArgs> LicenseActivationFailed;
        public event EventHandler<System.EventArgs> LicenseActivationStatusReset;

        public LoginStatusServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
            // Connect is sent right away in the constructor, so resolving this service contacts
            // the host, and the response is discarded.
            Connect();
        }

        protected override Type HostServiceType => typeof(ILoginStatusServiceHost);

        public DefaultResponse Connect()
        {
            return SendCommand<DefaultResponse>(nameof(Connect));
        }
    }
}
