/*
 * Arguments requesting the update of one product, identified by a ProductIdentifier from the
 * updater data contracts.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk
{
    [Serializable]
    public class InitiateUpdateArgs : DefaultArgs
    {
        public ProductIdentifier ProductId { get; set; }
    }
}
