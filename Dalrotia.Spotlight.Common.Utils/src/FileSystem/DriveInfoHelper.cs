/*
 * Returns the root names of removable drives that are ready, for consumers that resolve IDriveInfo
 * from the DryIoc container.
 */
namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DryIocAttributes;

    [ExportEx(typeof(IDriveInfo))]
    public class DriveInfoHelper : IDriveInfo
    {
        public List<string> GetRemovableDrives()
        {
            // IsReady leaves out removable drives that currently have no media.
            return DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.Removable && drive.IsReady).Select(drive => drive.Name).ToList();
        }
    }
}
