/*
 * Arguments naming a single product, by ProductIdentifier, for a software updater operation.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterProductArgs : DefaultArgs
    {
        public ProductIdentifier Product { get; set; }
    }
}
