/*
 * Describes how to recognise an uninstall registry key: a regular expression for the product key
 * and a condition that pairs a registry value name with a pattern for its value.
 */
using System.Text.RegularExpressions;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Common.Utils.Uninstall
{
    public class UninstallKeyDetectionInfo
    {
        public UninstallKeyDetectionInfo(string valueName, Regex valuePattern)
            : this(new Regex(string.Empty), new RegistryValueCondition(valueName, valuePattern))
        {
        }

        public UninstallKeyDetectionInfo(Regex productKeyPattern, RegistryValueCondition valueCondition)
        {
            ProductKeyPattern = Guard.NotNull(productKeyPattern, nameof(productKeyPattern));
            ValueCondition = Guard.NotNull(valueCondition, nameof(valueCondition));
        }

        public Regex ProductKeyPattern { get; }

        public RegistryValueCondition ValueCondition { get; }

        public sealed class RegistryValueCondition
        {
            public string ValueName { get; }

            public Regex Pattern { get; }

            public RegistryValueCondition(string valueName, Regex valuePattern)
            {
                // The value name must be neither null nor empty, and the pattern must not be null.
                ValueName = Guard.NotNullOrEmpty(valueName, nameof(valueName));
                Pattern = Guard.NotNull(valuePattern, nameof(valuePattern));
            }

            public override string ToString()
            {
                // This renders the value name and the pattern's text in one line, for example in
                // log messages.
                return $"Condition(Name: {ValueName}, Condition: {Pattern})";
            }
        }
    }
}
