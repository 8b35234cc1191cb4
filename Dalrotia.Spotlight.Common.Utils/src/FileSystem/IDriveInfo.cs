/*
 * Returns removable drives as a list of strings.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    public interface IDriveInfo
    {
        List<string> GetRemovableDrives();
    }
}
