using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal partial class FailedStateViewModel
    {
        /// <summary>
        /// A failed update may be retried, so it may move to any other state, as the outdated state
        /// may.
        /// </summary>
        public FailedStateViewModel(IStateViewModelFactory stateFactory, IProductUpdater updater, ITelemetryServiceClient telemetry, ProductIdentifier appId, Uri manualUpdateUri)
            : base(stateFactory, appId, manualUpdateUri)
        {
            _updater   = updater;
            _telemetry = telemetry;

            RetryCommand = new DelegateCommand(Retry);
            AllowedTransitions = EnumValues.GetAll<AppWorkflowState>()
                                           .Except(new[] { AppWorkflowState.Failed, default(AppWorkflowState) })
                                           .ToArray();
        }
    }
}
