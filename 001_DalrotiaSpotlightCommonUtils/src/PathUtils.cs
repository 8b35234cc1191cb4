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

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern uint QueryDosDevice(string deviceName, StringBuilder targetPath, int maxLength);
        }
    }
}
