/*
 * Arguments requesting updates for several products at once; ProductIds is null unless set and may
 * hold any number of identifiers.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterStartUpdateArgs : DefaultArgs
    {
        public List<ProductIdentifier> ProductIds { get; set; }
    }
}
