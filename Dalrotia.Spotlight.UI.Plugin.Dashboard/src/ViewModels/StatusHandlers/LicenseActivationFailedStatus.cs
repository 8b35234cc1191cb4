/*
 * Status-bar handler that claims a combined status whose license activation has failed. It shows
 * an error-styled bar with translated texts and a button that starts the user login flow. As one
 * link in the StatusHandler chain, Handle either returns itself or defers to the rest of the
 * chain, and the constructor wires up the button action.
 */
using System.Threading.Tasks;


using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;

using DryIocAttributes;

using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    [ExportEx(null, null)]
    internal class LicenseActivationFailedStatus : StatusHandler
    {
        private readonly ITranslationManager _translation;
        private readonly IUserRegistrationFlow _registrationFlow;
        private readonly ITelemetryServiceClient _telemetry;

        public LicenseActivationFailedStatus(
            ITranslationManager translation,
            IUserRegistrationFlow registrationFlow,
            ITelemetryServiceClient telemetry)
        {
            _translation = translation;
            _registrationFlow = registrationFlow;
            _telemetry = telemetry;
            // FixAction is set here so the button invokes Login; the base class otherwise leaves
            // it unassigned.
            FixAction = Login;
        }

        public override StatusBarStyle Style => StatusBarStyle.AlertError;
        public override string Title => _translation.Translate("DashboardStateLicenseErrorTitle");
        public override string SubTitle => _translation.Translate("DashboardStateLicenseErrorSubtitle");
        public override string ButtonText => _translation.Translate("DashboardStateLicenseErrorButton");
        public override StatusHandler Handle(CombinedStatus status)
        {
            if (status.LicenseActivationFailed)
            {
                return this;
            }
            return base.Handle(status);
        }

        /// <summary>
        /// Records the button click in telemetry before starting login, and returns the login
        /// flow's own task so the caller can await the whole login.
        /// </summary>
        private Task Login()
        {
            _telemetry.ButtonClick(new TelemetryButtonClickArgs
            {
                ButtonName = "license_activation_statusbar_login"
            });
            return _registrationFlow.LoginUserAsync();
        }
    }
}
