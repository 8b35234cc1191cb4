/*
 * Reads file version resources and turns them into System.Version values built from the four
 * file-version numbers. The path-based lookups log any failure and return None. The module
 * overload has no exception handling, so its exceptions propagate to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Utils
{
    [ExportEx(typeof(IVersionExtractor))]
    internal sealed class VersionExtractor : IVersionExtractor
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VersionExtractor>();

        public Version GetVersion(ProcessModule module)
        {
            return ToVersion(module.FileVersionInfo);
        }

        public Maybe<Version> GetVersion(FileInfo file)
        {
            return GetVersion(file.FullName);
        }

        public Maybe<Version> GetVersion(string fileName)
        {
            try
            {
                return ToVersion(FileVersionInfo.GetVersionInfo(fileName));
            }
            catch (FileNotFoundException)
            {
                // A missing file is logged only as a warning, while other failures are logged as
                // errors with the exception.
                _logger.Warning("Failed to get file version due {FileName} not found", fileName);
                return Maybe.None;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to get file version");
                return Maybe.None;
            }
        }

        private static Version ToVersion(FileVersionInfo versionInfo)
        {
            return new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
        }
    }
}
