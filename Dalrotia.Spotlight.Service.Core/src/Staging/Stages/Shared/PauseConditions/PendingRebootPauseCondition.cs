/*
 * Produces a reboot-pending pause reason by combining a marker file under the Windows folder with
 * a per-user setting that records when the after-install page was shown. Evaluate first resolves
 * the user setting. The file system is consulted only when an active user exists.
 */
using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    [Export (typeof(IPendingRebootPauseCondition))]
    internal class PendingRebootPauseCondition : IPendingRebootPauseCondition
    {
        private readonly ISettingsFactory _settingsFactory;
        private readonly IFileSystemBackend _fileSystem;
        private readonly IEnvironment _environment;

        public PendingRebootPauseCondition(ISettingsFactory settingsFactory, IFileSystemBackend fileSystem, IEnvironment environment)
        {
            _settingsFactory = settingsFactory;
            _fileSystem = fileSystem;
            _environment = environment;
        }

        public Maybe<PauseReason> Evaluate()
        {
            var afterInstallPageShownAs = WasAfterInstallPageShown();
            // When a user exists, it pauses if the marker file exists and the page was not shown:
            // a present file with no AfterInstallPageShown value gives RebootPending, while a
            // stored value gives None whatever the file says. With no active user, RebootPending
            // is returned unconditionally.
            return afterInstallPageShownAs.Match(isAfterInstallPageShown =>
                    IsRebootPending() && !isAfterInstallPageShown
                        ? Maybe.Some(PauseReason.RebootPending)
                        : Maybe.None
                , () => PauseReason.RebootPending);
        }

        private Maybe<bool> WasAfterInstallPageShown()
        {
            Maybe<ISettings> currentActiveUser = _settingsFactory.GetCurrentActiveUser();
            // Select maps a present user's settings to whether any AfterInstallPageShown timestamp
            // is stored. The timestamp's actual value is ignored, and a missing user stays None.
            return currentActiveUser.Select(settings =>
                settings.Read<DateTime?>(SettingsSections.TransientState, "AfterInstallPageShown", null)
                    .HasValue);
        }

        private bool IsRebootPending()
        {
            var windowsFolder = _environment.GetWindowsFolder();
            // The marker path is fixed to the Temp subfolder of the Windows folder, so it does not
            // depend on the current user's temp directory.
            var rebootPendingFilePath = Path.Combine(windowsFolder, @"Temp\Dalrotia.Spotlight.Bootstrapper.RebootPending");
            return _fileSystem.FileExists(rebootPendingFilePath);
        }
    }
}
