/*
 * Reads the bundle identifier from the BundleId value under the common registry key and returns it
 * as a Maybe<string>.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using static Dalrotia.Spotlight.Common.Utils.ProductDefinitions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IBundleIdProvider))]
    internal class BundleIdProvider : IBundleIdProvider
    {
        private const string BundleIdRegistryValue = "BundleId";

        private readonly IRegistry _registry;

        public BundleIdProvider(IRegistry registry)
        {
            _registry = registry;
        }

        public Maybe<string> GetBundleId()
        {
            var bundleId = _registry.GetValue(CommonRegKey, BundleIdRegistryValue, default(string));
            // The cast throws InvalidCastException when the stored value is of another type. A
            // string result then converts implicitly to Maybe<string>.
            return (string)bundleId;
        }
    }
}
