/*
 * One class serves both UpToDate and RestartRequired, choosing Value from the constructor flag. In
 * both cases the only permitted move is to RestartRequired, so an up-to-date app can only be
 * switched to needing a restart.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal sealed class UpToDateStateViewModel : BaseStateViewModel
    {
        public UpToDateStateViewModel(IStateViewModelFactory stateFactory, ProductIdentifier appId, Uri manualUpdateUri, bool isRestartRequired)
            : base(stateFactory, appId, manualUpdateUri)
        {
            Value = isRestartRequired ? AppWorkflowState.RestartRequired : AppWorkflowState.UpToDate;
        }

        public override AppWorkflowState Value { get; }

        /// <summary>
        /// From RestartRequired, applying RestartRequired again still returns a new instance with
        /// the same Value rather than this.
        /// </summary>
        protected override AppWorkflowState[] AllowedTransitions { get; } = {AppWorkflowState.RestartRequired};
    }
}
