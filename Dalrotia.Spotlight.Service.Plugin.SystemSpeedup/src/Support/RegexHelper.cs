/*
 * Turns shell-style wildcards into anchored, case-insensitive regular expressions and tests names
 * against include and exclude lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public static class RegexHelper
    {
        public static bool MatchName(string name, List<Regex> patterns, List<Regex> exclusionPatterns)
        {
            // A name passes only if some include pattern matches and no exclusion pattern does, so
            // an empty include list rejects every name.
            return patterns.Any(p => p.IsMatch(name))
                && !exclusionPatterns.Any(p => p.IsMatch(name));
        }


        public static string WildcardToRegexString(string pattern)
        {
            var result = new StringBuilder(4);
            result.Append("^");
            result.Append(Regex.Escape(pattern));
            // Example: "*.tm?" escapes to "\*\.tm\?" and ends as "^.*\.tm.$".
            result.Replace("\\*", ".*");
            result.Replace("\\?", ".");
            result.Append("$");
            return result.ToString();
        }

        public static Regex WildcardToRegex(this string pattern)
        {
            return new Regex(WildcardToRegexString(pattern), RegexOptions.IgnoreCase);
        }
    }
}
