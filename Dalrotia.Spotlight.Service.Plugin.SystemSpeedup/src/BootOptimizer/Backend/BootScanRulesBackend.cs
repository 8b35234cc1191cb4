/*
 * Adjusts boot store items with rules read from the BootOptimizer.sdf definition file in the
 * application base directory. Load parses the file into an in-memory list, Apply runs every rule
 * against one item to set its optimized state and system flag or to reject it, and Unload drops
 * the list. Calling Apply before Load, or after Unload, leaves items untouched and returns true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [ExportEx(typeof(IBootScanRulesBackend))]
    public class BootScanRulesBackend : IBootScanRulesBackend
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<BootScanRulesBackend>();

        private readonly IDefinitionFile _definitionLoader;
        /// <summary>
        /// Null until Load runs and again after Unload; Apply treats null as having no rules.
        /// </summary>
        private List<RuleEntry> _rules;

        /// <summary>
        /// One parsed rule line. A null IsSystem means the rule leaves the item's IsSystem flag as
        /// it is.
        /// </summary>
        private class RuleEntry
        {
            public RuleItemKind Kind { get; set; }
            public string Name { get; set; }
            public bool? IsSystem { get; set; }
            public RuleItemState OptimizedState { get; set; }

            public override string ToString()
            {
                return $"{Kind}: {Name}";
            }
        }

        public BootScanRulesBackend(IDefinitionFile definitionLoader)
        {
            _definitionLoader = definitionLoader;
        }


        /// <summary>
        /// Replaces the rule list with a new empty one before reading. A blank file therefore
        /// leaves an empty list and returns false, and an exception keeps the lines parsed so far
        /// and also returns false.
        /// </summary>
        public bool Load(int sessionId)
        {
            try
            {
                _rules = new List<RuleEntry>();
                var rulesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootOptimizer.sdf");
                var content = _definitionLoader.ReadText(rulesPath);
                if (string.IsNullOrWhiteSpace(content))
                {
                    return false;
                }

                // Both CRLF and LF endings are accepted. Blank or malformed lines come back null
                // from ParseCsvLine and are skipped, and Delayed rules are dropped here, so no
                // item ever gets that state from this file.
                var lines = content.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                foreach (var line in lines)
                {
                    var entry = ParseCsvLine(line);
                    if (entry == null)
                    {
                        continue;
                    }
                    if (entry.OptimizedState == RuleItemState.Delayed)
                    {
                        continue;
                    }
                    _rules.Add(entry);
                }

                _logger.Verbose("{RulesCount} boot scan rules loaded from sdf", _rules.Count);
            }
            catch (Exception exc)
            {
                _logger.Error(exc, "Unable to load scan rules: {Message}", exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rules run in file order and every matching rule is applied, so a later match overwrites
        /// the state set by an earlier one. A matching Blacklist rule returns false at once and
        /// leaves any changes from earlier rules on the item; otherwise the method returns true.
        /// </summary>
        public bool Apply(BootStoreItem item)
        {
            if (_rules == null)
            {
                return true;
            }
            foreach (var rule in _rules)
            {
                if (RuleKindFits(item, rule) && RuleDetailsFit(item, rule))
                {
                    _logger.Verbose("Applying rule \"{Rule}\"", rule);
                    switch (rule.OptimizedState)
                    {
                        case RuleItemState.Current:
                            item.OptimizedState = item.OriginalState;
                            break;

                        case RuleItemState.Blacklist:
                            return false;

                        // Other states are cast by number, so Enabled 0, Disabled 1, Manual 3 and
                        // Removed 4 become whichever BootStoreItemState has the same value.
                        default:
                            item.OptimizedState = (BootStoreItemState)rule.OptimizedState;
                            break;
                    }

                    if (rule.IsSystem.HasValue)
                    {
                        item.IsSystem = rule.IsSystem.Value;
                    }
                }
            }
            return true;
        }

        public bool Unload()
        {
            if (_rules == null)
            {
                return false;
            }

            _rules.Clear();
            _rules = null;

            return true;
        }

        /// <summary>
        /// Blank gives null, meaning no change; "Y" in any case gives true; any other text, such as
        /// "N", gives false.
        /// </summary>
        private bool? ToBool(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return value.Equals("Y", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Matches the text to an enum name, ignoring case. Unknown text falls back to the lowest
        /// value: "service" gives Service, while "xyz" gives Startup, and an unknown state gives
        /// Enabled.
        /// </summary>
        private T ToEnum<T>(string input)
        {
            var values = Enum.GetValues(typeof(T));
            foreach (var value in values)
            {
                if (value.ToString().Equals(input, StringComparison.InvariantCultureIgnoreCase))
                {
                    return (T)value;
                }
            }

            return (T)values.GetValue(0);
        }

        private RuleEntry ParseCsvLine(string line)
        {
            // The fields are an active flag, kind, name, system flag and state. For example,
            // "Y;Service;Foo;N;Manual;" yields a Service rule named Foo with IsSystem false and
            // state Manual, whereas a line starting with "N" yields null.
            var split = line.Split(';');
            // allow one column more to simplify removal in rule data
            if (split.Length >= 6 &&
            split[0].Equals("Y", StringComparison.CurrentCultureIgnoreCase))
            {
                return new RuleEntry
                       {
                           Kind = ToEnum<RuleItemKind>(split[1]),
                           Name = split[2],
                           IsSystem = ToBool(split[3]),
                           OptimizedState = ToEnum<RuleItemState>(split[4])
                       };
            }

            return null;
        }

        /// <summary>
        /// Service rules match only service items; Startup and Target rules match every other kind.
        /// </summary>
        private bool RuleKindFits(BootStoreItem item, RuleEntry rule)
        {
            return (rule.Kind == RuleItemKind.Service && item.Kind == BootStoreItemKind.Service) ||
                   (rule.Kind == RuleItemKind.Startup && item.Kind != BootStoreItemKind.Service) ||
                   (rule.Kind == RuleItemKind.Target && item.Kind != BootStoreItemKind.Service);
        }

        /// <summary>
        /// Service rules compare SystemEntry, Startup rules compare Title, and Target rules need
        /// TargetFile to start with the rule name, all ignoring case. For example, the name
        /// C:\Tools\App matches C:\Tools\App\run.exe and also C:\Tools\AppX\run.exe.
        /// </summary>
        private bool RuleDetailsFit(BootStoreItem item, RuleEntry rule)
        {
            switch (rule.Kind)
            {
                case RuleItemKind.Service:
                    if (!item.SystemEntry.Equals(rule.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                    break;
                case RuleItemKind.Startup:
                    if (!item.Title.Equals(rule.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                    break;
                case RuleItemKind.Target:
                    if (!item.TargetFile.StartsWith(rule.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }


        private enum RuleItemKind
        {
            Startup,
            Service,
            Target,
        }

        private enum RuleItemState
        {
            Enabled,
            Disabled,
            Delayed,
            Manual,
            Removed,
            Current = 998,
            Blacklist = 999
        }
    }
}
