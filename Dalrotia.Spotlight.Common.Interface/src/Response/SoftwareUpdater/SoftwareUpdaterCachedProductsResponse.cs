/*
 * Response carrying cached products; typed as ICollection, so any collection implementation can be
 * assigned.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater
{
    using System.Collections.Generic;

    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

    [System.Serializable]
    public class SoftwareUpdaterCachedProductsResponse : DefaultResponse
    {
        public ICollection<CachedProduct> Products { get; set; }
    }
}
