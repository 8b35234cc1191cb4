using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Paths as the protection engine reports them (\Device\HarddiskVolume3\dir\file) and their
    /// drive-letter form (C:\dir\file).
    /// </summary>
    public static class PathUtils
    {
        private const string DevicePrefix = @"\Device\";

        public static bool IsDevicePath(string path)
        {
            return path != null && path.StartsWith(DevicePrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A path that is not a device path, or whose device belongs to no drive letter, comes back
        /// unchanged.
        /// </summary>
        public static string DevicePathToDosPath(string path)
        {
            if (!IsDevicePath(path))
            {
                return path;
            }

            foreach (var drive in Environment.GetLogicalDrives())
            {
                var driveName = drive.TrimEnd('\\');
                var target = new StringBuilder(1024);
                if (NativeMethods.QueryDosDevice(driveName, target, target.Capacity) == 0)
                {
                    continue;
                }

                var device = target.ToString();
                if (path.StartsWith(device + @"\", StringComparison.OrdinalIgnoreCase))
                {
                    return driveName + path.Substring(device.Length);
                }
            }

            return path;
        }

        /// <summary>
        /// Shortens a path for display by replacing its middle with "...", keeping the start (drive
        /// and first folders) and the end (file name). A path of up to MiddleTrimmedPathMaxLength
        /// characters, or null, comes back unchanged.
        /// </summary>
        public static string GetMiddleTrimmedPath(string path)
        {
            if (path == null || path.Length <= MiddleTrimmedPathMaxLength)
            {
                return path;
            }

            var kept = (MiddleTrimmedPathMaxLength - MiddleTrimmedPathEllipsis.Length) / 2;
            return path.Substring(0, kept) + MiddleTrimmedPathEllipsis + path.Substring(path.Length - kept);
        }

        private const int MiddleTrimmedPathMaxLength = 60;
        private const string MiddleTrimmedPathEllipsis = "...";

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern uint QueryDosDevice(string deviceName, StringBuilder targetPath, int maxLength);
        }
    }
}
