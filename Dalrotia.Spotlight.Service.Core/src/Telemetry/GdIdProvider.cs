/*
 * Reads a stored identifier from the product's common registry key and returns it only when it is
 * a non-empty string, otherwise null.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IGdIdProvider))]
    internal class GdIdProvider : IGdIdProvider
    {
        private const string GdIdValueName = "gdId";

        private readonly IRegistry _registry;

        public GdIdProvider(IRegistry registry)
        {
            _registry = registry;
        }
        
        /// <summary>
        /// Any missing value, non-string value or empty string is reported as null, so callers need
        /// to check for null only.
        /// </summary>
        public string GetGdId()
        {
            if (_registry.GetValue(ProductDefinitions.CommonRegKey, GdIdValueName, null) is string regValue &&
                !string.IsNullOrEmpty(regValue))
            {
                return regValue;
            }

            return null;
        }
    }
}
