/*
 * Status-bar handler shown as a warning when the last update failed because of the internet
 * connection. It uses the shared update-error title and button text with a connection-specific
 * subtitle. Unmatched statuses, including a missing update status, are passed on to the next
 * handler. Its button behaves like the generic update-error button: it records the same telemetry
 * click and asks the updater client, through the task runner's thread-pool method, to fix update
 * errors.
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
    internal class UpdateFailedInternetConnectionErrorStatus : StatusHandler
    {
        private readonly ITranslationManager _translation;
        private readonly IAntivirusUpdaterServiceClient _updateClient;
        private readonly ITaskRunner _taskRunner;
        private readonly ITelemetryServiceClient _telemetry;

        public UpdateFailedInternetConnectionErrorStatus(
            ITranslationManager translation,
            IAntivirusUpdaterServiceClient updateClient,
            ITaskRunner taskRunner,
            ITelemetryServiceClient telemetry)
        {
            _translation = translation;
            _updateClient = updateClient;
            _taskRunner = taskRunner;
            _telemetry = telemetry;
            FixAction = FixUpdateErrors;
        }

        public override StatusBarStyle Style => StatusBarStyle.Warning;
        public override string Title => _translation.Translate("DashboardStateUpdateErrorTitle");
        public override string SubTitle => _translation.Translate("DashboardStateUpdateConnectionErrorSubTitle");
        public override string ButtonText => _translation.Translate("DashboardStateUpdateErrorButton");
        public override StatusHandler Handle(CombinedStatus status)
        {
            // Only the InternetConnection result selects this handler; MatchOrDefault returns
            // false when no update status is present.
            if (status.UpdateStatus.MatchOrDefault(updateStatus => updateStatus.LastUpdateResult == UpdateResult.InternetConnection, false))
            {
                return this;
            }
            return base.Handle(status);
        }
        /// <summary>
        /// No connection-specific recovery is done here; the fix is the same updater call as for
        /// generic failures, so the two handlers differ only in the subtitle shown.
        /// </summary>
        private Task FixUpdateErrors()
        {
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
