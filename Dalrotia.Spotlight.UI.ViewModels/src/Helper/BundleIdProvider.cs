/*
 * Reads the bundle id from the product's common registry key through a registry service client,
 * and returns it as an optional value.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [Export(typeof(IBundleIdProvider))]
    internal class BundleIdProvider : IBundleIdProvider
    {
        private const string BundleIdRegistryValue = "BundleId";

        private readonly IRegistryServiceClient _registry;

        public BundleIdProvider(IRegistryServiceClient registry)
        {
            _registry = registry;
        }

        public Maybe<string> GetBundleId()
        {
            var response = _registry.GetValue(new RegistryValueArgs { Key = ProductDefinitions.CommonRegKey, ValueName = BundleIdRegistryValue });
            // Only a successful response that holds a string yields an id. A failed call, a
            // missing value or a non-string value all give None instead of an exception.
            if (response.IsSuccess() && response.ContainsValue && response.Data is string value)
                return value;

            return Maybe<string>.None;
        }
    }
}
