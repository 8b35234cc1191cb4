/*
 * Offers the login-to-reactivate-license start page only when the state model reports success and
 * says the flow should start.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.LogoutDetection;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    public class LoginToReactivateLicensePageLogic : IStartPageVariantLogic
    {
        private readonly IStateModelServiceBase _stateModel;

        public LoginToReactivateLicensePageLogic(IStateModelServiceBase stateModel)
        {
            _stateModel = stateModel;
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            var result = _stateModel.ShouldStartFlow();
            // A failed query is treated like a negative answer, so no page is chosen on error.
            if (!result.IsSuccess() || !result.ShouldStartFlow)
            {
                return Maybe<StartPageType>.None;
            }

            return StartPageType.LoginToReactivateLicense;
        }
    }
}
