/*
 * Decides whether an update to a given version should go ahead by comparing it with the version
 * the updater info reports. The skip-version-check option, a null new version, or an absent
 * current version each allow the update; otherwise only a strictly higher new version does, and a
 * refusal is logged.
 */
using System;
using Dalrotia.Spotlight.Common.Updater.Updater;
using Serilog;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Updater.Utils;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

[ExportEx(typeof(IVersionChecker))]
internal sealed class SpotlightVersionChecker : IVersionChecker
{
    private readonly ILogger _logger = LoggerFactory.GetLogger<SpotlightVersionChecker>(Component.Spotlight);
    private readonly IUpdaterInfo _updaterInfo;
    private readonly IProgramOptions _programOptions;

    public SpotlightVersionChecker(IUpdaterInfo updaterInfo, IProgramOptions programOptions)
    {
        _updaterInfo = updaterInfo;
        _programOptions = programOptions;
    }

    public bool ShouldUpdateTo(Version newVersion)
    {
        if (_programOptions.SkipVersionCheck || newVersion == null)
        {
            return true;
        }

        return _updaterInfo.Version.Match(
            currentVersion =>
            {
                // The comparison is strict: a current 2.1 against a new 2.1 gives false, while
                // against 2.2 it gives true.
                var shouldUpdate = currentVersion < newVersion;

                if (!shouldUpdate)
                {
                    _logger.Information("Current version ({CurrentVersion}) is same as or newer than update version ({NewVersion})", currentVersion, newVersion);
                }

                return shouldUpdate;
            },
            () => true);
    }
}
