using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Core.Enums;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal partial class UpdatingStateViewModel
    {
        /// <summary>
        /// An update in progress may end in any other state, as the queued and outdated states may.
        /// </summary>
        public UpdatingStateViewModel(IStateViewModelFactory stateFactory, ProductIdentifier appId, Uri manualUpdateUri)
            : base(stateFactory, appId, manualUpdateUri)
        {
            AllowedTransitions = EnumValues.GetAll<AppWorkflowState>()
                                           .Except(new[] { AppWorkflowState.Updating, default(AppWorkflowState) })
                                           .ToArray();
        }
    }
}
