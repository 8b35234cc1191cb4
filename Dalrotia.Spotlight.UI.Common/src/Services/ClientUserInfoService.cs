using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    /// <summary>
    /// Proxy for what the service knows of the current user (the email of the account).
    /// </summary>
    [ExportEx(typeof(IUserInfoServiceClient))]
    public class ClientUserInfoService : ClientBaseService, IUserInfoServiceClient
    {
        public ClientUserInfoService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IUserInfoServiceHost);

        public UserInfoResponse GetUserInfo() => SendCommand<UserInfoResponse>(nameof(GetUserInfo));
    }
}
