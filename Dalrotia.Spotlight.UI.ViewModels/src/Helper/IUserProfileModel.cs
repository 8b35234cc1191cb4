/*
 * Contract for the user's profile. It raises ProfileChanged, returns profile info when available,
 * reports US compliance status, and checks registration asynchronously with cancellation.
 * StartUserRegistrationFlowCommand passes a ten-second token and treats an empty result like not
 * registered, so registration starts in that case too.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using DryIocAttributes;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IUserProfileModel
    {
        event EventHandler ProfileChanged;
        Maybe<ProfileInfoData> GetProfileInfo();
        Task<Maybe<bool>> IsUserRegisteredAsync(CancellationToken cancellationToken);
        UsComplianceStatus GetUserUsCompliantStatus();
    }
}
