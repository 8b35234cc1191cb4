/*
 * Picks which of the machine's drives to scan from a list of locations. Both methods keep only
 * ready drives that are fixed or removable. The first also requires NTFS and a listed drive
 * letter; the second matches each drive name against the first segment of each given path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public static class FileSystemHelper
    {
        public static List<DriveInfo> GetLocalNtfsDrives(List<string> locations)
        {
            // Each location is compared with the first character of the root only, so "c" matches
            // "C:\" but "C:" does not. IsReady comes before DriveFormat so that the format is read
            // only for ready drives, since reading it throws otherwise.
            return DriveInfo.GetDrives().Where(drive =>
                    locations.Any(s => s.Equals(drive.RootDirectory.Name.FirstOrDefault().ToString(), StringComparison.OrdinalIgnoreCase)) &&
                    drive.IsReady &&
                    drive.DriveFormat.Equals("ntfs", StringComparison.OrdinalIgnoreCase) &&
                    (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)).ToList();

        }

        public static List<DriveInfo> GetLocalDrives(this IEnumerable<string> driveNames)
        {
            // Example: "D:\Games\x" and "d:\Temp" give "D:" and "d:". Distinct is case-sensitive
            // here, but the StartsWith test below ignores case.
            var drivesToSearch = driveNames.Select(p => p.Split('\\')[0]).Distinct().ToList();

            return DriveInfo.GetDrives().Where(drive =>
            {
                if (drive.IsReady)
                {
                    if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
                    {
                        return drivesToSearch.Any(d => drive.Name.Split('\\')[0].StartsWith(d, StringComparison.OrdinalIgnoreCase));
                    }
                }

                return false;
            }).ToList();
        }
    }
}
