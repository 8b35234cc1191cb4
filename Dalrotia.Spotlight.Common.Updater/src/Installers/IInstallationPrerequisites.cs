/*
 * Answers whether updates may be checked, and whether they may be installed given a
 * single-instance handle.
 */
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

internal interface IInstallationPrerequisites
{
    bool CanCheckForUpdates();
    bool CanInstallUpdates(ISingleInstance updaterInstance);
}
