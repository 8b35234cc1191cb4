/*
 * Status-bar handler shown as a warning when the last update finished with a Failed result; any
 * other result, or no update status at all, passes the status to the next handler. Its button
 * sends telemetry and then asks the antivirus updater client to fix update errors. The call is
 * handed to the task runner's thread-pool method rather than run directly on the caller's thread.
 */
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.Common.Utils;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    [ExportEx(null, null)]
    internal class UpdateFailedGenericErrorStatus : StatusHandler
    {
        private readonly ITranslationManager _translation;
        private readonly IAntivirusUpdaterServiceClient _updateClient;
        private readonly ITaskRunner _taskRunner;
        private readonly ITelemetryServiceClient _telemetry;

        public UpdateFailedGenericErrorStatus(
            ITranslationManager translation,
            IAntivirusUpdaterServiceClient updateClient,
            ITaskRunner taskRunner,
            ITelemetryServiceClient telemetry)
        {
            _translation = translation;
            _updateClient = updateClient;
            _taskRunner = taskRunner;
            _telemetry = telemetry;
            // Wires the button to FixUpdateErrors; the title and button text keys are the same
            // ones the connection-error handler uses.
            FixAction = FixUpdateErrors;
        }

        public override StatusBarStyle Style => StatusBarStyle.Warning;
        public override string Title => _translation.Translate("DashboardStateUpdateErrorTitle");
        public override string SubTitle => _translation.Translate("DashboardStateUpdateGenericErrorSubTitle");
        public override string ButtonText => _translation.Translate("DashboardStateUpdateErrorButton");
        public override StatusHandler Handle(CombinedStatus status)
        {
            // The default false covers an absent update status, so only an explicit Failed result
            // selects this handler.
            if (status.UpdateStatus.MatchOrDefault(updateStatus => updateStatus.LastUpdateResult == UpdateResult.Failed, false))
            {
                return this;
            }
            return base.Handle(status);
        }

        private Task FixUpdateErrors()
        {
            // This telemetry name matches the one sent by the connection-error handler, so both
            // buttons report the same click.
            _telemetry.ButtonClick(new TelemetryButtonClickArgs
            {
                ButtonName = "antivirus_update_error_confirmed"
            });
            return _taskRunner.RunOnThreadPoolThread(
                () => _updateClient.FixUpdateErrors()
            );
        }
    }
}
