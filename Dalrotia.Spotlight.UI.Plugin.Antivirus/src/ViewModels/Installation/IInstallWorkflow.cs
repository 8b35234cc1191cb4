/*
 * Installation workflow contract that reports InstallationProgress through the ProgressChanged
 * event and through CurrentProgress. CurrentProgress is nullable, so callers must handle null.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    public interface IInstallWorkflow
    {
        event EventHandler<InstallationProgress> ProgressChanged;

        InstallationProgress? CurrentProgress { get; }

        void Initialize();

        void Install();

        void Cancel();

        /// <summary>
        /// The bool result lets a caller check the outcome before it later calls
        /// UnblockInstallation.
        /// </summary>
        bool TryBlockInstallation();

        void UnblockInstallation();
    }
}
