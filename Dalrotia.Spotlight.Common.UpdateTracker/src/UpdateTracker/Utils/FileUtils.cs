/*
 * Copies an unsent event file into a target folder under a new GUID name with the .evt extension,
 * never overwriting an existing file. A missing source is only logged as a warning. Any copy
 * failure is logged as an error, so the method never throws.
 */
using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.UpdateTracker.Utils
{
    internal class FileUtils
    {
        private readonly Logger _logger;

        public FileUtils(Logger logger)
        {
            _logger = logger;
        }

        public void TryCopyUnsentEvent(string unsentEventPath, string targetFolder)
        {
            if (!File.Exists(unsentEventPath))
            {
                _logger.Warn("Could not copy unsent event: file no longer exist: " + unsentEventPath + ". Perhaps it was already handled.");
                return;
            }

            // Starts empty so the error message can still be built if Path.Combine throws before a
            // path exists.
            var targetPath = string.Empty;

            try
            {
                targetPath = Path.Combine(targetFolder, $"{Guid.NewGuid()}.evt");
                // With overwrite: false, a name clash throws; the catch below logs it and the copy
                // is not retried.
                File.Copy(unsentEventPath, targetPath, overwrite: false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to move event " + unsentEventPath + " to " + targetPath);
            }
        }
    }
}
