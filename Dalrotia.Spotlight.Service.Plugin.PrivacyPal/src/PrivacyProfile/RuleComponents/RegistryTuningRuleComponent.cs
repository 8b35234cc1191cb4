/*
 * Turns one registry tuning rule into a check, a read and an on/off switch over registry values.
 * Initialize parses a rule row into a full key path, value name, value kind, flags and normalized
 * on/off strings. Every later call runs ResolvePath to map that path to concrete keys, then reads,
 * writes or deletes the named value through the injected registry backend. Values are compared as
 * strings produced by Serialize, so OnValue and OffValue go through the same Deserialize/Serialize
 * round trip at setup to match what a live read yields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile.RuleComponents
{
    /// <summary>
    /// RuleComponent of type Registy implementation.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class RegistryTuningRuleComponent : TuningRuleComponent
    {
        /// <summary>
        /// Marker meaning the value should not exist: SetValue deletes the value instead of writing
        /// it, and Serialize returns this marker for a null read, so a rule whose OnValue is the
        /// marker reads as on when the value is absent.
        /// </summary>
        private const string AbsentValue = "(delete)";
        private readonly ILogger _logger = LoggerFactory.GetLogger<RegistryTuningRuleComponent>(Common.Utils.Logging.Component.Service);
        private readonly IRegistry _registry;
        private readonly IImpersonate _impersonate;

        /// <summary>
        /// Registry kind each resolved value is expected to have; set by Initialize from a REG_*
        /// name and used to parse, format and write values.
        /// </summary>
        public RegistryValueKind ValueType { get; private set; }

        /// <summary>
        /// Constructor used by the MEF container; Initialize needs neither backend, but every other
        /// public method does.
        /// </summary>
        [ImportingConstructor]
        public RegistryTuningRuleComponent(IRegistry registry, IImpersonate impersonate)
        {
            _registry = registry;
            _impersonate = impersonate;
        }

        // The parameterless constructor is needed for inheritance
        public RegistryTuningRuleComponent()
        {
        }

        /// <summary>
        /// Returns false as soon as a resolved key holds the value with a kind other than
        /// ValueType. A missing value or key reports None and passes, and an empty path list, such
        /// as no active user for an HKEY_CURRENT_USER rule, yields true.
        /// </summary>
        public override bool IsValid()
        {
            var paths = ResolvePath(Path);
            foreach (var path in paths)
            {
                // Ignore RegistryKey.NonExistentKey when evaluating the rule validity
                var foundType = _registry.GetValueKind(path, Name);
                if (foundType == RegistryValueKind.None || foundType == ValueType)
                {
                    continue;
                }

                // A mismatch returns false either way; the IgnoreRuleWhenUnavailable flag, matched
                // as a case-insensitive substring of Flags, only lowers the log entry from Error
                // to Verbose.
                if (Flags.IndexOf(nameof(TuningRuleFlag.IgnoreRuleWhenUnavailable), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _logger.Verbose("AddRuleParts: Ignoring rule because of type mismatch {Path} {Name} -> {ActualType} != {ValueType}",
                        Path, Name, foundType, ValueType);
                    return false;
                }

                _logger.Error("AddRuleParts: rule type mismatch {Path} {Name} -> {ActualType} != {ValueType}",
                    Path, Name, foundType, ValueType);
                return false;
            }

            return true;
        }

        /// <summary>
        /// ruleData is indexed by the RulePart enum. Location must be HKLM or HKCU and ValueType
        /// one of four REG_* names, otherwise ArgumentException; these checks and the empty-path
        /// check all run before any property is assigned.
        /// </summary>
        public override void Initialize(string[] ruleData)
        {
            var plainPath = GetRootKey(ruleData[(int)RulePart.Location]);
            if (string.IsNullOrEmpty(ruleData[(int)RulePart.Path]))
            {
                throw new ArgumentException($"Rule path is empty {ruleData[(int)RulePart.Path]}");
            }

            var valueKind = DeserializeRegistryValueKind(ruleData[(int)RulePart.ValueType]);
            // Backslashes are trimmed from both ends so the combine yields one separator, e.g.
            // HKLM with \Software\Foo\ becomes HKEY_LOCAL_MACHINE\Software\Foo.
            Path = System.IO.Path.Combine(plainPath, ruleData[(int)RulePart.Path].Trim('\\'));
            Name = ruleData[(int)RulePart.Name];
            ValueType = valueKind;
            Flags = ruleData[(int)RulePart.Flags];

            // Normalizing here lets GetCurrentValue compare plain strings; for a DWord rule "10"
            // becomes "0x0A" and "0x1f" becomes "0x1F", and invalid text throws at this point.
            OffValue = Normalize(ruleData[(int)RulePart.OffValue]);
            OnValue = Normalize(ruleData[(int)RulePart.OnValue]);
        }

        /// <summary>
        /// Returns OffValue at the first resolved key whose serialized value differs from OnValue,
        /// and OnValue otherwise; a missing value serializes to "(delete)". With no resolved paths
        /// the loop is skipped and OnValue is returned.
        /// </summary>
        public override string GetCurrentValue()
        {
            // it's possible that one of the resolved paths won't have a registry value set. Ignore them when retrieving the current value.
            var paths = ResolvePath(Path);

            try
            {
                foreach (var path in paths)
                {
                    if (OnValue != Serialize(_registry.GetValue(path, Name, null), ValueType))
                    {
                        return OffValue;
                    }
                }
            }
            catch
            {
                _logger.Debug("Failed to get current value {Name} in path {Path}", Name, Path);
                throw;
            }

            return OnValue;
        }

        public override bool TurnOn()
        {
            return SetValue(OnValue);
        }

        public override bool TurnOff()
        {
            return SetValue(OffValue);
        }

        /// <summary>
        /// Keeps going after a failed write or delete and returns true only if every call
        /// succeeded; an empty path list returns true with nothing written.
        /// </summary>
        private bool SetValue(string value)
        {
            var paths = ResolvePath(Path);
            bool success = true;

            foreach (var path in paths)
            {
                // no value just remove key
                if (IsNoValue(value))
                {
                    success &= _registry.DeleteValue(path, Name);
                }
                else
                {
                    success &= _registry.SetValue(path, Name, Deserialize(value, ValueType), ValueType);
                }
            }

            return success;
        }

        /// <summary>
        /// Strings pass through unchanged, binary goes to TextToBinary, and DWord/QWord parse as
        /// decimal or as hex after a 0x prefix in any case. Hex parsing accepts two's complement,
        /// so 0xFFFFFFFF becomes -1. Other kinds throw; failures are logged and rethrown.
        /// </summary>
        private object Deserialize(string value, RegistryValueKind kind)
        {
            if (IsNoValue(value))
            {
                return value;
            }

            try
            {
                switch (kind)
                {
                    case RegistryValueKind.String:
                        return value;
                    case RegistryValueKind.Binary:
                        return TextToBinary(value);
                    case RegistryValueKind.DWord:
                        try
                        {
                            // Substring(2) skips a "0x" prefix. Without the prefix, the whole
                            // string is parsed as decimal.
                            return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                                ? int.Parse(value.Substring(2), System.Globalization.NumberStyles.HexNumber)
                                : Convert.ToInt32(value);
                        }
                        catch (FormatException)
                        {
                            return Convert.ToInt32(value);
                        }

                    case RegistryValueKind.QWord:
                        try
                        {
                            return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                                ? long.Parse(value.Substring(2), System.Globalization.NumberStyles.HexNumber)
                                : Convert.ToInt64(value);
                        }
                        catch (FormatException)
                        {
                            return Convert.ToInt64(value);
                        }

                    default:
                        throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
                }
            }
            catch
            {
                _logger.Debug("Failed to deserialize registry value {Value} of kind: {Kind}", value, kind);
                throw;
            }
        }

        /// <summary>
        /// Null or the marker gives "(delete)"; bytes give 0x plus two uppercase hex digits each;
        /// numbers give 0x plus uppercase hex of at least two digits, e.g. DWord 255 gives 0xFF and
        /// 5 gives 0x05.
        /// </summary>
        private string Serialize(object value, RegistryValueKind kind)
        {
            try
            {
                if (value == null)
                {
                    return AbsentValue;
                }

                if (value is string && IsNoValue((string)value))
                {
                    return AbsentValue;
                }

                switch (kind)
                {
                    case RegistryValueKind.String:
                        return value.ToString();
                    case RegistryValueKind.Binary:
                        var valueAsBytes = value as IEnumerable<byte>;

                        if (valueAsBytes == null)
                        {
                            throw new ArgumentException($"Value does not match RegistryValueKind.Binary");
                        }

                        return "0x" + string.Join(string.Empty, valueAsBytes.Select(b => b.ToString("X2")));
                    case RegistryValueKind.DWord:
                        return "0x" + Convert.ToUInt32(value).ToString("X2");
                    case RegistryValueKind.QWord:
                        return "0x" + Convert.ToUInt64(value).ToString("X2");
                    default:
                        throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
                }
            }
            catch
            {
                _logger.Debug("Failed to serialize registry value {Value} of kind: {Kind}", value, kind);
                throw;
            }
        }

        private string Normalize(string value)
        {
            return Serialize(Deserialize(value, ValueType), ValueType);
        }

        /// <summary>
        /// HKEY_CURRENT_USER is rewritten to the active user's hive under HKEY_USERS; if no active
        /// user SID is available an empty list is returned, so callers do nothing. A path ending in
        /// \* expands to its subkeys, any other path is a single entry.
        /// </summary>
        private List<string> ResolvePath(string path)
        {
            // translating the path to the active user SID
            // see https://msdn.microsoft.com/en-us/library/windows/apps/cc76286w(v=vs.110).aspx
            // HKEY_USERS HKEY_CURRENT_USER
            if (path.StartsWith("HKEY_CURRENT_USER"))
            {
                string hkCuSid;
                if (!_impersonate.GetActiveUserSid().TryGetValue(out hkCuSid))
                {
                    return new List<string>();
                }

                path = path.Replace("HKEY_CURRENT_USER", $"HKEY_USERS\\{hkCuSid}");
            }

            if (!path.EndsWith(@"\*"))
            {
                return new List<string> { path };
            }

            return ExpandPaths(path);
        }

        /// <summary>
        /// Cuts the path at the first \* and lists the subkeys of what remains, e.g.
        /// HKEY_LOCAL_MACHINE\Foo\* with subkeys A and B gives HKEY_LOCAL_MACHINE\Foo\A and
        /// HKEY_LOCAL_MACHINE\Foo\B.
        /// </summary>
        private List<string> ExpandPaths(string path)
        {
            path = path.Substring(0, path.IndexOf(@"\*", StringComparison.OrdinalIgnoreCase));
            var claims = _registry.GetSubKeyNames(string.Empty, path);
            return claims.Select(claim => $"{path}\\{claim}").ToList();
        }

        /// <summary>
        /// Parses hex text with an optional 0x prefix into bytes, two digits per byte, padding an
        /// odd digit count with a leading zero: "abc" becomes 0A BC. Non-hex text throws.
        /// </summary>
        private static object TextToBinary(string input)
        {
            // same test as in old version of AU
            if (!Regex.IsMatch(input, @"\A\b(0[xX])?[0-9a-fA-F]+\b\Z"))
            {
                throw new Exception("unsupported text format of a binary value");
            }

            string hexInput = input.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? input.Substring(2) : input;

            if (hexInput.Length % 2 == 1)
            {
                hexInput = "0" + hexInput;
            }

            var bytes = new byte[hexInput.Length / 2];
            for (int i = 0; i < hexInput.Length / 2; i++)
            {
                bytes[i] = byte.Parse(hexInput.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return bytes;
        }

        private static bool IsNoValue(string s)
        {
            return AbsentValue.Equals(s);
        }

        /// <summary>
        /// Only HKLM and HKCU are accepted; ResolvePath recognises the full HKEY_CURRENT_USER name
        /// this returns.
        /// </summary>
        private static string GetRootKey(string shortKey)
        {
            switch (shortKey)
            {
                case @"HKLM":
                    return @"HKEY_LOCAL_MACHINE";
                case @"HKCU":
                    return @"HKEY_CURRENT_USER";
                default:
                    throw new ArgumentException("Unsupported registry root key: " + shortKey);
            }
        }

        /// <summary>
        /// The four kinds mapped here are the only ones Serialize and Deserialize handle.
        /// </summary>
        private static RegistryValueKind DeserializeRegistryValueKind(string str)
        {
            switch (str)
            {
                case "REG_DWORD":
                    return RegistryValueKind.DWord;
                case "REG_QWORD":
                    return RegistryValueKind.QWord;
                case "REG_SZ":
                    return RegistryValueKind.String;
                case "REG_BINARY":
                    return RegistryValueKind.Binary;
                default:
                    throw new ArgumentException($"Unsupported RegistryValueKind: {str}");
            }
        }
    }
}
