/*
 * Modes the updater can run in; Undefined is first, so it is the default zero value.
 */
namespace Dalrotia.Spotlight.Common.Updater.Utils;

public enum UpdaterRunMode
{
    Undefined,
    InstallService,
    UninstallService,
    CheckOnly,
    CheckAndInstall
}
