/*
 * Terminal state for an app that is excluded from updates: with no allowed transitions,
 * ApplyTransition always returns the same instance.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal class ExcludedStateViewModel : BaseStateViewModel
    {
        public ExcludedStateViewModel(IStateViewModelFactory stateFactory, ProductIdentifier appId, Uri manualUpdateUri)
            : base(stateFactory, appId, manualUpdateUri)
        {
        }

        public override AppWorkflowState Value => AppWorkflowState.Excluded;

        /// <summary>
        /// IndexOf on an empty array always returns -1, so every request is refused.
        /// </summary>
        protected override AppWorkflowState[] AllowedTransitions { get; } = Array.Empty<AppWorkflowState>();
    }
}
