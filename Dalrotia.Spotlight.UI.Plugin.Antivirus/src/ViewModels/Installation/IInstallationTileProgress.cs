/*
 * Contract whose Apply takes a nullable status and a nullable progress together, so
 * implementations must accept either being null. Reset takes no arguments.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    public interface IInstallationTileProgress
    {
        void Apply(InstallationStatus? status, InstallationProgress? progress);

        void Reset();
    }
}
