/*
 * Reports whether Environment.OSVersion is above 6.1 by comparing the major number and then the
 * minor number.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class SystemInfoHelper
    {
        public static bool IsWin8OrHigher()
        {
            var versionObject = Environment.OSVersion.Version;
            if (versionObject.Major > 6)
            {
                return true;
            }
            if (versionObject.Major == 6)
            {
                // Major 6 with minor 2 or higher gives true; 6.0 and 6.1 give false.
                return versionObject.Minor > 1;
            }
            return false;
        }
    }
}
