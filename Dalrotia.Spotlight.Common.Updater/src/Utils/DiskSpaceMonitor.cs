/*
 * Checks whether the drive holding the update download location has at least the requested number
 * of free bytes, and answers true when it cannot tell.
 */
using System;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Utils
{
    [ExportEx(typeof(IDiskSpaceMonitor))]
    internal sealed class DiskSpaceMonitor : IDiskSpaceMonitor
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DiskSpaceMonitor>();

        public bool HasEnoughFreeSpace(long requiredBytes)
        {
            try
            {
                var tmpFileRoot = Path.GetPathRoot(ProductDefinitions.UpdateDownloadLocation);
                var drive = DriveInfo.GetDrives().FirstOrDefault(d => d.Name.Equals(tmpFileRoot, StringComparison.OrdinalIgnoreCase));
                // When no drive name matches the root, as with a UNC share root, the result counts
                // as enough space.
                return drive == null || drive.AvailableFreeSpace >= requiredBytes;
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Failed to get free space information");
                // Errors are treated as enough space, so a failed query does not block an update.
                return true;
            }
        }
    }
}
