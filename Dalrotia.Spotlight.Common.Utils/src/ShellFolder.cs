using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The user's shell folders, in the "%name% = path" form of the session files.
    /// </summary>
    public static class ShellFolder
    {
        private static readonly Guid DownloadsFolderId = new Guid("374DE290-123F-4565-9164-39C4925E467B");

        public static string GetDownloadsPath()
        {
            if (SHGetKnownFolderPath(DownloadsFolderId, 0, IntPtr.Zero, out var path) != 0)
            {
                return string.Empty;
            }

            try
            {
                return Marshal.PtrToStringUni(path);
            }
            finally
            {
                Marshal.FreeCoTaskMem(path);
            }
        }

        /// <summary>
        /// A [ShellFolders] section: one line per special folder that exists for this user, named
        /// in lower case, e.g. "%mydocuments% = C:\Users\me\Documents".
        /// </summary>
        public static IEnumerable<string> GetShellVariables()
        {
            var lines = new List<string> { "[ShellFolders]" };
            lines.AddRange(Enum.GetValues(typeof(Environment.SpecialFolder))
                               .Cast<Environment.SpecialFolder>()
                               .Distinct()
                               .Select(folder => (Name: folder.ToString().ToLowerInvariant(), Path: Environment.GetFolderPath(folder)))
                               .Where(folder => !string.IsNullOrEmpty(folder.Path))
                               .Select(folder => $"%{folder.Name}% = {folder.Path}"));
            return lines;
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr pszPath);
    }
}
