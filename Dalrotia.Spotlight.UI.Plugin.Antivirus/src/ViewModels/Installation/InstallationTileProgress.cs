using System.Windows.Shell;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Common.Messaging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Mirrors the installation on the security menu item (and the taskbar) through
    /// TileProgressMessage, as the scanner does for a running scan: the step's percent while the
    /// installation has not ended, completion once it has.
    /// </summary>
    [ExportEx(typeof(IInstallationTileProgress))]
    internal class InstallationTileProgress : IInstallationTileProgress
    {
        private const string ProxyViewKey = "Security";
        private const double PercentageMultiplier = 100;

        public void Apply(InstallationStatus? status, InstallationProgress? progress)
        {
            switch (status)
            {
                case null:
                case InstallationStatus.NotStarted:
                case InstallationStatus.InProgress:
                    // Nothing is shown until the installer reports progress.
                    if (progress.HasValue)
                    {
                        Send(progress.Value.Value / PercentageMultiplier, TaskbarItemProgressState.Normal);
                    }

                    break;

                default:
                    Send(1.0, TaskbarItemProgressState.None);
                    break;
            }
        }

        public void Reset()
        {
            Send(0.0, TaskbarItemProgressState.None);
        }

        private static void Send(double progress, TaskbarItemProgressState state)
        {
            Messenger.Default.Send(new TileProgressMessage
            {
                Progress = progress,
                Cancelled = false,
                ProgressState = state,
                ProxyViewKey = ProxyViewKey
            });
        }
    }
}
