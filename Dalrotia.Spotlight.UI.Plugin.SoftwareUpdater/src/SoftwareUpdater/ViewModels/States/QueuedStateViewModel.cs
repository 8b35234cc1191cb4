/*
 * Queued state for one app: it has no commands, and it accepts every AppWorkflowState except its
 * own and the enum default, so any progress report moves it out of the queue.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Core.Enums;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal class QueuedStateViewModel : BaseStateViewModel
    {
        /// <summary>
        /// For example, Updating produces a new UpdatingStateViewModel through the factory, while
        /// Queued or default(AppWorkflowState) returns this unchanged.
        /// </summary>
        protected override AppWorkflowState[] AllowedTransitions { get; } = EnumValues.GetAll<AppWorkflowState>()
                                                                                       .Except(new [] { AppWorkflowState.Queued, default(AppWorkflowState) })
                                                                                       .ToArray();
        public QueuedStateViewModel(IStateViewModelFactory stateFactory, ProductIdentifier appId, Uri manualUpdateUri)
            : base(stateFactory, appId, manualUpdateUri)
        {
        }

        public override AppWorkflowState Value => AppWorkflowState.Queued;
    }
}
