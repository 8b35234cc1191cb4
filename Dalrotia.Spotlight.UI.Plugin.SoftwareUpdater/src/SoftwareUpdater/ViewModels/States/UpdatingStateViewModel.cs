/*
 * Updating state for one app: Value is fixed at Updating and the class exposes no commands, so
 * which states may follow depends only on AllowedTransitions.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal partial class UpdatingStateViewModel : BaseStateViewModel
    {
        public override AppWorkflowState Value => AppWorkflowState.Updating;

        protected override AppWorkflowState[] AllowedTransitions { get; }
    }
}
