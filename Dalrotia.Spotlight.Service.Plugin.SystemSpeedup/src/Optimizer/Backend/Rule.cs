/*
 * Matches a folder path and its items against one cleanup rule. A folder is passed as a list of
 * path segments and compared with location patterns, where each pattern is an array of per-segment
 * regexes. MatchItems then filters the folder's items by name regexes, optional empty-only and
 * broken-shortcut checks, age and attributes. It removes every item it selects from the caller's
 * list, so a later call with the same list does not see those items again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend
{
    public class Rule : IRule
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<Rule>(Component.Optimizer);
        private readonly IImpersonate _impersonate;

        public Rule(IImpersonate impersonate)
        {
            _impersonate = impersonate;
        }

        /// <summary>
        /// Gives the rule id, recursion flag and rule text, for logging.
        /// </summary>
        public override string ToString()
        {
            return Id + " r:" + Recursive + " l:" + Line;
        }

        /// <summary>
        /// A location pattern that matches fully makes the rule Active, unless an exclusion pattern
        /// also matches fully. If no pattern matches fully, or the match is excluded, the rule is
        /// InSubFolder when some pattern is deeper than the folder but matches so far, and None
        /// otherwise. The query is lazy, so each Any call runs the regexes again.
        /// </summary>
        public Validities CheckValidity(List<string> folder)
        {
            IEnumerable<Validities> matches = LocationPatterns.Select(p => EqualParts(p, folder));
            if (matches.Any(s => s == Validities.Active))
            {
                if (!LocationExclusionPatterns.Select(p => EqualParts(p, folder)).Any(s => s == Validities.Active))
                {
                    return Validities.Active;
                }
            }

            if (matches.Any(s => s == Validities.InSubFolder))
            {
                return Validities.InSubFolder;
            }

            return Validities.None;
        }

        /// <summary>
        /// The order is folder-only, then names, then empty-only, then shortcuts, then age and
        /// attributes, and the result is removed from items.
        /// </summary>
        public List<IFileSystemItem> MatchItems(ref List<IFileSystemItem> items)
        {
            List<IFileSystemItem> selected = new List<IFileSystemItem>();
            try
            {
                IEnumerable<IFileSystemItem> enmItems = items;
                if (OnlyFolder)
                {
                    enmItems = enmItems.Where(i => i.IsDirectory);
                }
                selected.AddRange(enmItems.Where(i => RegexHelper.MatchName(i.Name, NamePatterns, NameExclusionPatterns)));
                if (OnlyEmpty)
                {
                    selected = selected.OnlyEmptyFilesOrFolders().ToList();
                    if (selected.Count > 0)
                    {
                        _logger.Verbose("Rule {Id} MatchItems empty: {Count}", Id, selected.Count);
                    }
                }
                if (OnlyInvalidShortcut)
                {
                    selected = SelectInvalidShortcut(selected);
                    if (selected.Count > 0)
                    {
                        _logger.Verbose("Rule {Id} MatchItems invalid shortcuts: {Count}", Id, selected.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Rule {Id} MatchItems Exception: {Message}", Id, ex.Message);
                // After an exception nothing is selected, so the caller's list stays unchanged.
                selected.Clear();
            }

            // These filters run outside the try block, so their exceptions reach the caller.
            selected =
                selected.OlderThan(ModifiedDate).HaveAttributes(Attributes).ToList();

            foreach (IFileSystemItem item in selected)
            {
                items.Remove(item);
            }

            if (selected.Count > 0)
            {
                _logger.Verbose("Rule {Id} MatchItems: {Count}", Id, selected.Count);
            }

            return selected;
        }

        /// <summary>
        /// Compares only the segments that folder and pattern share. Example: pattern [C:, Users,
        /// .*, Temp] with folder [C:, Users, bob] gives InSubFolder. Folder [C:, Users, bob, Temp,
        /// x] gives Active, because segments beyond the pattern are not checked. An empty pattern
        /// is Active for any folder.
        /// </summary>
        protected static Validities EqualParts(Regex[] pattern, List<string> folder)
        {
            int minLen = Math.Min(pattern.Length, folder.Count);
            int j;
            for (j = 0; j < minLen; j++)
            {
                if (!pattern[j].IsMatch(folder[j]))
                {
                    return Validities.None;
                }
            }

            if (j < pattern.Length)
            {
                return Validities.InSubFolder;
            }

            return Validities.Active;
        }

        /// <summary>
        /// Processes the given filesystem items to detect invalid shortcuts
        /// </summary>
        private List<IFileSystemItem> SelectInvalidShortcut(List<IFileSystemItem> items)
        {
            // Only names ending in ".lnk" (case-sensitive) are kept here, so non-shortcut items
            // drop out of the selection altogether.
            List<IFileSystemItem> shortcuts = items
                .Where(i => i != null && !string.IsNullOrEmpty(i.Name) && i.Name.EndsWith(".lnk")).ToList();
            // no shortcuts to check
            if (!shortcuts.Any())
                return new List<IFileSystemItem>();

            _logger.Verbose("Checking {ShortcutsCount} invalid shortcuts", shortcuts.Count.ToString());
            List<IFileSystemItem> invalidShortcuts = new List<IFileSystemItem>();

            foreach (IFileSystemItem item in shortcuts)
            {
                // An item is kept only when this check returns false.
                bool validShortcut = ShortCut.ShortcutTargetExists(item.FullName);
                _logger.Verbose("IsValidShortcut result for {FullName}: {IsValid}", item.FullName, validShortcut);
                if (!validShortcut)
                {
                    invalidShortcuts.Add(item);
                }
            }

            return invalidShortcuts;
        }

        public string Line { get; set; }

        public int Id { get; set; }

        public List<Regex> NamePatterns { get; set; }
        public List<Regex> NameExclusionPatterns { get; set; }

        public List<string> Locations { get; set; }

        /// <summary>
        /// Each array holds one location split into regexes, one per folder segment, in the form
        /// EqualParts compares.
        /// </summary>
        public List<Regex[]> LocationPatterns { get; set; }

        public List<Regex[]> LocationExclusionPatterns { get; set; }

        public bool Recursive { get; set; }

        public bool OnlyFolder { get; set; }

        public bool OnlyEmpty { get; set; }

        public bool OnlyInvalidShortcut { get; set; }
        /// <summary>
        /// This date is the cutoff passed to OlderThan in MatchItems.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// These attributes are passed to HaveAttributes when filtering the selection.
        /// </summary>
        public System.IO.FileAttributes Attributes { get; set; }

        public string Category { get; set; }

        public string Warning { get; set; }

        public bool Checked { get; set; }

        public int SessionId { get; set; }
    }
}
