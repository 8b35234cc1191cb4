/*
 * Handles a registration request: it starts the user registration flow in the UI only when the
 * profile is currently NotRegistered.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Service.Core.Services.Systray.UserProfile;
using Dalrotia.Spotlight.Service.Core.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    [ExportEx(typeof(IUserProfileModel))]
    internal sealed class UserProfileModel : IUserProfileModel
    {
        private readonly IUserProfileStatusProvider _userProfileStatusProvider;
        private readonly IUiLauncher _uiLauncher;

        public UserProfileModel(IUserProfileStatusProvider userProfileStatusProvider, IUiLauncher uiLauncher)
        {
            _userProfileStatusProvider = userProfileStatusProvider;
            _uiLauncher = uiLauncher;
        }

        public DefaultResponse Register()
        {
            // Any other status, such as Registered, returns Error and launches nothing, so a
            // repeated request cannot open the flow twice.
            if (_userProfileStatusProvider.GetStatus() != UserProfileStatus.NotRegistered)
            {
                return new DefaultResponse { Response = EResponse.Error };
            }

            _uiLauncher.StartUserRegistrationFlow();
            return new DefaultResponse { Response = EResponse.Ok };
        }
    }
}
