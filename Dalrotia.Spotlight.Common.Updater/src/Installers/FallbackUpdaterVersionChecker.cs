/*
 * Decides whether a downloaded fallback updater version should be installed by comparing it with
 * the version read from the installed fallback updater file. InstallerFactory passes this checker
 * to FallbackUpdaterInstaller.
 */
using System.IO;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    [ExportEx(typeof(IVersionChecker))]
    public class FallbackUpdaterVersionChecker : IVersionChecker
    {
        private readonly IProgramOptions _programOptions;
        private readonly IVersionExtractor _versionExtractor;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FallbackUpdaterVersionChecker>();

        public FallbackUpdaterVersionChecker(IProgramOptions programOptions, IVersionExtractor versionExtractor)
        {
            _programOptions = programOptions;
            _versionExtractor = versionExtractor;
        }

        public bool ShouldUpdateTo(System.Version newVersion)
        {
            // The skip option short-circuits the check: no file is read and any version is
            // accepted, even an older one.
            if (_programOptions.SkipVersionCheck)
            {
                return true;
            }

            return _versionExtractor.GetVersion(new FileInfo(Path.Combine(ProductDefinitions.FallbackUpdaterFolder, ProductDefinitions.FallbackUpdaterFileName)))
                .Match(
                    currentVersion =>
                    {
                        // Only a strictly newer update passes. For example, installed 1.2.0 with
                        // update 1.3.0 gives true, while 1.3.0 against 1.3.0 is logged and
                        // refused.
                        if (currentVersion < newVersion)
                        {
                            return true;
                        }
                        _logger.Information("Current version ({CurrentVersion}) is same as or newer than update version ({NewVersion})",currentVersion,newVersion);
                        return false;
                    },
                    () =>
                    {
                        // When no version can be read from the installed file, the update is
                        // treated as a fresh install and accepted.
                        _logger.Information("No Fallback Updater version found - installation should be done");
                        return true;
                    });
        }
    }
}
