/*
 * Drives an installation that is started with a reason and can be cancelled. Status and progress
 * can be read directly or followed through the two events. CurrentProgress is nullable, so no
 * progress value may exist yet.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Installer;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    public interface IInstallationEngine : IDisposable
    {
        event EventHandler<InstallationProgress> ProgressChanged;
        event EventHandler<InstallationStatus> StatusChanged;

        InstallationStatus Status { get; }
        InstallationProgress? CurrentProgress { get; }

        void Start(InstallationReason reason);
        void Cancel();

        /// <summary>
        /// Returns false when installation cannot be blocked. A successful block is paired with
        /// UnblockInstallation.
        /// </summary>
        bool TryBlockInstallation();
        void UnblockInstallation();
    }
}
