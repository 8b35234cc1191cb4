/*
 * Describes one junk-search rule: a category, one or more folder paths, a name pattern, a
 * recursion flag, a group index, a safe flag and file names to exclude. The constructor replaces a
 * null or empty path or pattern with an empty string and a missing category with "Junk". A path
 * under the roaming or local application-data folder is copied once for each entry in the shared
 * static UsersDirs list. UsersDirs is read only in the constructor, so it must be filled before
 * rules are built.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend
{
    /// <summary>
    /// Defines rules for mapping and parsing a static discription with regular expressions
    /// </summary>
    public class JunkSearchRule
    {
        /// <summary>
        /// Convenience overload that starts with an empty exclusion list, so ExcludedFileNames is
        /// never null. Without a recursive flag the rule also searches the subfolders.
        /// </summary>
        public JunkSearchRule(string category, string path, string pattern, bool recursive = true, uint groupIndex = 0,
            bool safe = false)
            : this(category, path, pattern, recursive, new List<string>(), groupIndex, safe)
        {
        }

        /// <summary>
        /// The exclusion list falls back to an empty list when null, so ExcludedFileNames is never
        /// null.
        /// </summary>
        public JunkSearchRule(string category, string path, string pattern, bool recursive,
            IReadOnlyCollection<string> excludedFileNames, uint groupIndex = 0, bool safe = false)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = string.Empty;
            }
            if (string.IsNullOrEmpty(pattern))
            {
                pattern = string.Empty;
            }

            Category = string.IsNullOrEmpty(category) ? "Junk" : category;
            GroupIndex = groupIndex;
            Safe = safe;
            ExcludedFileNames = excludedFileNames ?? new List<string>();
            Paths = new List<string>();

            // The path is expanded only when it starts with either application-data folder (case
            // is ignored) and at least one user folder is known. Example: path
            // C:\Users\a\AppData\Local\Temp, profile C:\Users\a and UsersDirs [C:\Users\b,
            // C:\Users\c] give the paths C:\Users\b\AppData\Local\Temp and
            // C:\Users\c\AppData\Local\Temp.
            if ((path.StartsWith(LocalAppDataDir, StringComparison.InvariantCultureIgnoreCase) ||
                 path.StartsWith(AppDataDir, StringComparison.InvariantCultureIgnoreCase)) &&
                UsersDirs.Count > 0)
            {
                foreach (string dir in UsersDirs)
                {
                    // Every occurrence of the current profile path is replaced, and the match is
                    // case-sensitive. The original path is kept only if UsersDirs contains the
                    // current profile.
                    Paths.Add(path.Replace(CurrentUser, dir));
                }
            }
            else
            {
                // Any other path, including an empty one, becomes the single entry.
                Paths.Add(path);
            }

            Pattern = pattern;
            Recursive = recursive;
        }

        public string Category { get; private set; }

        public List<string> Paths { get; private set; }

        public string Pattern { get; private set; }

        public bool Recursive { get; private set; }

        public uint GroupIndex { get; set; }

        public bool Safe { get; set; }
        
        public IReadOnlyCollection<string> ExcludedFileNames { get; set; }

        /// <summary>
        /// This list is shared by all instances. Changing it later does not update rules that are
        /// already built.
        /// </summary>
        public static List<string> UsersDirs { get; set; } = new List<string>();

        /// <summary>
        /// The "userprofile" environment variable is read on every access. A missing value or an
        /// exception gives an empty string.
        /// </summary>
        private static string CurrentUser
        {
            get
            {
                try
                {
                    string dir = Environment.GetEnvironmentVariable("userprofile");
                    return string.IsNullOrEmpty(dir) ? string.Empty : dir;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        private static string AppDataDir
        {
            get
            {
                try
                {
                    string dir = Environment.GetEnvironmentVariable("appdata");
                    return string.IsNullOrEmpty(dir) ? string.Empty : dir;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// This uses the special-folder lookup instead of an environment variable and falls back to
        /// empty in the same way.
        /// </summary>
        private static string LocalAppDataDir
        {
            get
            {
                try
                {
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    return string.IsNullOrEmpty(dir) ? string.Empty : dir;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
    }
}
