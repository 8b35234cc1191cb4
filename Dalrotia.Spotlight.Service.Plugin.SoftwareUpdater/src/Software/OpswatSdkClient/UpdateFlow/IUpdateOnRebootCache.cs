/*
 * Tracks product identifiers whose update completes on reboot, with add, single and any-of
 * membership checks, single removal and clearing everything.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

    public interface IUpdateOnRebootCache
    {
        void Put(ProductIdentifier productId);
        bool Contains(ProductIdentifier product);
        bool ContainsAny(IEnumerable<ProductIdentifier> products);
        void Remove(ProductIdentifier productId);
        void Clear();
    }
}
