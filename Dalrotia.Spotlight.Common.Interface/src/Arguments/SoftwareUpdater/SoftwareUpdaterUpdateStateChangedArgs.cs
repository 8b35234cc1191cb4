/*
 * Event arguments mapping each affected product to its new workflow state, so one event can report
 * changes for many products; lookups by key depend on ProductIdentifier equality and hashing.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterUpdateStateChangedArgs : DefaultArgs
    {
        public Dictionary<ProductIdentifier, AppWorkflowState> NewStates { get; set; }
    }
}
