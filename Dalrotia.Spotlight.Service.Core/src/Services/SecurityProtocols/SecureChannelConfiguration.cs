/*
 * Reads and writes the Enabled and DisabledByDefault values of one SChannel registry key as
 * three-state booleans. An absent value maps to null, and DWORD 1 or 0 maps to true or false.
 * Setting null deletes the value, so the key returns to having no explicit setting. IsEmpty tells
 * whether the key holds any values at all.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Service.Core.Services.SecurityProtocols
{
    /// <summary>
    /// Wrapper over a SChannel configuration registry key
    /// </summary>
    internal sealed class SecureChannelConfiguration : ISecureChannelConfiguration
    {
        private const string DisabledByDefaultValueName = "DisabledByDefault";
        private const string EnabledValueName = "Enabled";

        private readonly string _secureChannelKeyName;
        private readonly IRegistry _registry;

        public SecureChannelConfiguration(string secureChannelKeyName, IRegistry registry)
        {
            _secureChannelKeyName = secureChannelKeyName;
            _registry = registry;
        }

        public bool? DisabledByDefault
        {
            get
            {
                // A null default makes a missing value come back as null, which the getter passes
                // on as "not set".
                var value = _registry.GetValue(_secureChannelKeyName, DisabledByDefaultValueName, null);
                if (value == null)
                    return null;
                // The value is parsed from its string form, and only 1 counts as true. Any other
                // number, or text that does not parse, yields false rather than null.
                return int.TryParse(value.ToString(), out int intValue) && intValue == 1;
            }
            set
            {
                // Null deletes the value instead of storing a third state.
                if (value == null)
                {
                    _registry.DeleteValue(_secureChannelKeyName, DisabledByDefaultValueName);
                }
                else
                {
                    // Always written as a DWORD of 1 or 0.
                    _registry.SetValue(_secureChannelKeyName, DisabledByDefaultValueName, value == true ? 1 : 0, RegistryValueKind.DWord);
                }
            }
        }

        public bool? Enabled
        {
            get
            {
                var value = _registry.GetValue(_secureChannelKeyName, EnabledValueName, null);
                if (value == null)
                    return null;
                // Parsed the same way as DisabledByDefault: only 1 is true, and any other stored
                // value is false.
                return int.TryParse(value.ToString(), out var intValue) && intValue == 1;
            }
            set
            {
                if (value == null)
                {
                    // Clearing Enabled removes the value, so the getter returns null again.
                    _registry.DeleteValue(_secureChannelKeyName, EnabledValueName);
                }
                else
                {
                    _registry.SetValue(_secureChannelKeyName, EnabledValueName, value == true ? 1 : 0, RegistryValueKind.DWord);
                }
            }
        }

        public bool IsEmpty()
        {
            // Only values are counted, so a key that has subkeys but no values is still empty.
            return !_registry.GetValueNames(null, _secureChannelKeyName).Any();
        }
    }
}
