/*
 * Parses a plain INI file into (section, key, value) entries and answers lookups by section and
 * key, both compared case-insensitively. ReadFromFile must run before GetValue or GetSection,
 * because it builds the lookup that both of them query. Keys that repeat are kept in file order,
 * and lookups return the first occurrence.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Migration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Backends;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using DryIocAttributes;
    using Serilog;

    [Reuse(ReuseType.Transient)]
    [ExportEx(typeof(IIniFileReader))]
    internal class IniFileReader : IIniFileReader
    {
        private readonly IFileSystemBackend _fileSystem;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IniFileReader>(Component.FileSystem);
        /// <summary>
        /// Entries collected while reading, in file order. A new list is created on each read, so
        /// entries from an earlier file never mix in.
        /// </summary>
        private IList<(string Section, (string Name, string Value) SectionSettings)> _sectionSettings = new List<(string, (string, string))>();
        private ILookup<string, (string Key, string Value)> _sectionsLookup;

        public IniFileReader(IFileSystemBackend fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void ReadFromFile(string file)
        {
            // Cleared first, so if reading the file throws, no lookup from an earlier file is left
            // behind.
            _sectionsLookup = null;
            _sectionSettings = new List<(string, (string, string))>();
            _logger.Debug("Reading from file {File}", file);

            // Key/value lines that come before any section header are stored under the empty
            // section name.
            var currentSection = string.Empty;
            foreach (var line in _fileSystem.ReadAllLines(file))
            {
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#"))
                {
                    continue;
                }

                // Headers are matched without trimming. TrimStart and TrimEnd strip every bracket
                // at each end, so "[[Guard]]" becomes "Guard".
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.TrimStart('[').TrimEnd(']');
                    continue;
                }

                // A line must contain exactly one '=' or it is skipped: "A=b=c" splits into three
                // parts and is dropped. Keys and values are not trimmed, so "Path1 = x" gives the
                // key "Path1 ".
                if (line.Split('=').Length != 2)
                {
                    continue;
                }

                var kvp = line.Split('=');
                var key = kvp[0];
                var value = kvp[1];

                _sectionSettings.Add((currentSection, (key, value)));
            }

            // Sections are grouped case-insensitively. A section that is not in the file yields an
            // empty sequence, not an error.
            _sectionsLookup = _sectionSettings.ToLookup(
                x => x.Section,
                x => (x.SectionSettings.Name, x.SectionSettings.Value),
                StringComparer.OrdinalIgnoreCase);
        }

        public string GetValue(string section, string key)
        {
            // When the key is missing, GetFirst returns the default tuple, so the result is null.
            return GetFirst(section, key).Value;
        }

        public IEnumerable<(string Key, string Value)> GetSection(string section)
        {
            // A lazy iterator, so the lookup is read when the caller enumerates it. Each distinct
            // key is yielded once, with the value of its first occurrence.
            var uniqueKeys = _sectionsLookup[section].DistinctBy(sectionSettings => sectionSettings.Key).Select(x => x.Key);

            foreach (var key in uniqueKeys)
            {
                yield return GetFirst(section, key);
            }
        }

        private (string Key, string Value) GetFirst(string section, string key)
        {
            return _sectionsLookup[section]
                .FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }
    }
}
