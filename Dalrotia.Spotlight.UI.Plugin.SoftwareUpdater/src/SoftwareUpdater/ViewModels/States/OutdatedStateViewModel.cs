/*
 * State for an app that has an update available. It may move to any AppWorkflowState except itself
 * and the enum's default value. UpdateCommand records a "swu_updatesingle" telemetry click and
 * then starts a single-app update for AppId through the updater.
 */
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal sealed class OutdatedStateViewModel : BaseStateViewModel
    {
        private readonly IProductUpdater _updater;
        private readonly ITelemetryServiceClient _telemetry;

        /// <summary>
        /// Built per instance from every enum value minus Outdated and default(AppWorkflowState).
        /// For example, asking for Queued yields a new Queued view model, while asking for Outdated
        /// returns this.
        /// </summary>
        protected override AppWorkflowState[] AllowedTransitions { get; } = EnumValues.GetAll<AppWorkflowState>()
                                                                                       .Except(new [] {AppWorkflowState.Outdated, default(AppWorkflowState)})
                                                                                       .ToArray();

        public OutdatedStateViewModel(IStateViewModelFactory stateFactory, IProductUpdater updater, ITelemetryServiceClient telemetry, ProductIdentifier appId, System.Uri manualUpdateUri)
            : base(stateFactory, appId, manualUpdateUri)
        {
            _updater   = updater;
            _telemetry = telemetry;

            // Created once in the constructor, so bindings always see the same command object.
            UpdateCommand = new DelegateCommand(Update);
        }

        public override AppWorkflowState Value => AppWorkflowState.Outdated;

        public ICommand UpdateCommand { get; }
        private void Update()
        {
            _telemetry.RecordButtonClicked("swu_updatesingle");
            // Not awaited; Update returns once the update has been started, and later progress has
            // to reach the UI through transitions.
            _updater.StartUpdateSingleAsync(AppId, ManualUpdateUri);
        }
    }
}
