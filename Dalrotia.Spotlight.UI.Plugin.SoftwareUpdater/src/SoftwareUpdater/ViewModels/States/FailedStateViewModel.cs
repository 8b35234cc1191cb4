/*
 * Failed state for one app: Retry records a "swu_updatesingle" button click and then asks the
 * updater to start a single-app update for AppId using ManualUpdateUri, the same call Outdated
 * makes.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal partial class FailedStateViewModel : BaseStateViewModel
    {
        private readonly IProductUpdater _updater;
        private readonly ITelemetryServiceClient _telemetry;

        public override AppWorkflowState Value => AppWorkflowState.Failed;

        public ICommand RetryCommand { get; }

        protected override AppWorkflowState[] AllowedTransitions { get; }
        private void Retry()
        {
            _telemetry.RecordButtonClicked("swu_updatesingle");
            // The returned task is not awaited, so Retry returns as soon as the update has been
            // started.
            _updater.StartUpdateSingleAsync(AppId, ManualUpdateUri);
        }
    }
}
