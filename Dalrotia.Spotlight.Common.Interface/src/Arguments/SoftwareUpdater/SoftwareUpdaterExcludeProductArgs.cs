/*
 * Arguments listing cached products to exclude from updating; the list is not initialized here, so
 * it is null unless set.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterExcludeProductArgs : DefaultArgs
    {
        public List<CachedProduct> Products { get; set; }
    }
}
