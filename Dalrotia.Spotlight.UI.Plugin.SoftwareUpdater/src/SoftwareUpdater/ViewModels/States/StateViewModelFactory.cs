/*
 * Maps an AppWorkflowState to a new state view model for one product and passes itself in, so each
 * state can build its successor in ApplyTransition. Only the Outdated and Failed states receive
 * the updater and the telemetry client, because those are the only states that start updates.
 * UpToDate and RestartRequired share one class, told apart by a constructor flag.
 */
using System;
using System.ComponentModel;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal sealed class StateViewModelFactory : IStateViewModelFactory
    {
        private readonly IProductUpdater _updater;
        private readonly ITelemetryServiceClient _telemetry;

        public StateViewModelFactory(IProductUpdater updater, ITelemetryServiceClient telemetry)
        {
            _updater   = updater;
            _telemetry = telemetry;
        }

        public IStateViewModel Create(AppWorkflowState state, ProductIdentifier id, Uri manualUpdateUri)
        {
            switch (state)
            {
                // Every call builds a new instance; state objects are never cached or shared
                // between products.
                case AppWorkflowState.Outdated: return new OutdatedStateViewModel(this, _updater, _telemetry, id, manualUpdateUri);
                case AppWorkflowState.Queued: return new QueuedStateViewModel(this, id, manualUpdateUri);
                case AppWorkflowState.Updating: return new UpdatingStateViewModel(this, id, manualUpdateUri);
                case AppWorkflowState.Failed: return new FailedStateViewModel(this, _updater, _telemetry, id, manualUpdateUri);
                case AppWorkflowState.UpToDate: return new UpToDateStateViewModel(this, id, manualUpdateUri, false);
                case AppWorkflowState.RestartRequired: return new UpToDateStateViewModel(this, id, manualUpdateUri, true);
                case AppWorkflowState.Excluded: return new ExcludedStateViewModel(this, id, manualUpdateUri);
                // Any value without a case, such as an integer cast to the enum that matches no
                // member, throws InvalidEnumArgumentException.
                default: throw new InvalidEnumArgumentException($"Unable to create presentation for {state}.");
            }
        }
    }
}
