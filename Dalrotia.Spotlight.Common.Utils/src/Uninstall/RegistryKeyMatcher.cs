/*
 * Decides whether a registry key belongs to a product: its last path segment must match a pattern,
 * and one named value must be a string matching a second pattern.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;

namespace Dalrotia.Spotlight.Common.Utils.Uninstall
{
    internal class RegistryKeyMatcher
    {
        private readonly IRegistry _registry;
        private readonly UninstallKeyDetectionInfo _detectionInfo;
        private readonly bool _wow64;

        public RegistryKeyMatcher(IRegistry registry, UninstallKeyDetectionInfo detectionInfo, bool wow64)
        {
            _registry = registry;
            _detectionInfo = detectionInfo;
            _wow64 = wow64;
        }

        public bool IsMatch(string fullKeyPath)
        {
            // Takes the text after the last backslash, so "A\B\{X}" gives "{X}"; with no
            // backslash, LastIndexOf returns -1 and the whole path is used.
            var subkeyName = fullKeyPath.Substring(fullKeyPath.LastIndexOf('\\') + 1);
            if (!_detectionInfo.ProductKeyPattern.IsMatch(subkeyName))
            {
                return false;
            }

            // A missing value or a non-string value becomes null and gives no match; the wow64
            // flag selects the registry view for the read.
            var value = _registry.GetValue(fullKeyPath, _detectionInfo.ValueCondition.ValueName, null, _wow64) as string;
            return value != null && _detectionInfo.ValueCondition.Pattern.IsMatch(value);
        }
    }
}
