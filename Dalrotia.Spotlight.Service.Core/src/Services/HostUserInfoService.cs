/*
 * Answers host-side user info requests by wrapping the email from the injected user info provider
 * in a success response. The base class gets the communication service and, through
 * ClientServiceType, the client-side interface this host pairs with.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Services.Profile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IUserInfoServiceHost))]
    public class HostUserInfoService : HostBaseService, IUserInfoServiceHost
    {
        private readonly IUserInfoProvider _userInfoProvider;

        public HostUserInfoService(IHostCommunicationService communicationService, IUserInfoProvider userInfoProvider)
            : base(communicationService)
        {
            _userInfoProvider = userInfoProvider;
        }


        protected override System.Type ClientServiceType => typeof(IUserInfoServiceClient);


        /// <summary>
        /// The response always reports Success. The email is read from the provider on each call,
        /// so nothing is cached here, and a null email is passed through as is.
        /// </summary>
        public UserInfoResponse GetUserInfo()
        {
            return new UserInfoResponse
            {
                Response = EResponse.Success,
                Info = new UserInfo
                {
                    Email = _userInfoProvider.Email
                }
            };
        }
    }
}
