using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class StringPathExtensions
    {
        /// <summary>
        /// Determines whether the path is a sub path of baseDirPath.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="baseDirPath">The base dir path.</param>
        /// <returns>True if the path is a sub path of baseDirPath, otherwise false.</returns>
        public static bool IsSubPathOf(this string path, string baseDirPath)
        {
            // Both paths get a trailing backslash before comparing, so "C:\foo" is not a sub path
            // of "C:\fo". A path also counts as a sub path of itself. Comparison ignores case.
            return !string.IsNullOrWhiteSpace(path)
                && !string.IsNullOrWhiteSpace(baseDirPath)
                && NormalizePath(path).StartsWith(NormalizePath(baseDirPath), StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Normalizes a given path
        /// </summary>
        /// <param name="path">The path to be normalized.</param>
        /// <returns>A normalized version of the path.</returns>
        private static string NormalizePath(string path)
        {
            // Slashes are turned into backslashes and trailing separators are collapsed to exactly
            // one. GetFullPath resolves relative and ".." parts against the current directory, and
            // throws on invalid paths.
            return
                Path.GetFullPath(path.Replace('/', '\\').TrimEnd('\\') + '\\');
        }
    }
}
