/*
 * Runs a downloaded installer as a signed process and turns its exit code into an
 * InstallationResult. It first moves the shared progress handler to the Installing step, which
 * waits while a step lock is held, then forwards simulated progress from 75 upward while the
 * process runs. The caller's ParseExitCode interprets the exit code, a missing exit code becomes
 * Error, and start and end are reported to the event tracker.
 */
using System;
using System.Threading.Tasks;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.Service.Core.Telemetry;

namespace Dalrotia.Spotlight.Service.Core.Installer
{
    [ExportEx(typeof(IInstallerRunner))]
    internal class InstallerRunner : IInstallerRunner
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<InstallerRunner>();

        /// <summary>
        /// Continues from the 75 at which the download phase stops.
        /// </summary>
        private const int MinInstallationProgress = 75;

        private readonly IEventTracker _eventTracker;
        private readonly IProcessStarter _processStarter;
        private readonly Func<IFakeProgress> _fakeProgressFactory;

        public InstallerRunner(IEventTracker eventTracker,
            IProcessStarter processStarter,
            Func<IFakeProgress> fakeProgressFactory)
        {
            _eventTracker = eventTracker;
            _processStarter = processStarter;
            _fakeProgressFactory = fakeProgressFactory;
        }

        public async Task<InstallationResult> InstallAsync(string installerFile, InstallationInfo installationInfo)
        {
            await installationInfo.ProgressHandler.ApplyStepAsync(InstallationProgressStep.Installing, installationInfo.CancellationToken);

            TrackInstallStart(installationInfo);

            var fakeProgress = _fakeProgressFactory();
            // Offsets the simulated value by 75, so a simulated 10 is applied as 85; ApplyValue
            // drops anything not above the current value.
            void OnNextProgress(object s, double progress) => installationInfo.ProgressHandler.ApplyValue(MinInstallationProgress + (int)progress);

            // Used as both the simulated maximum and the seconds needed to reach it, so with
            // one-second updates the value rises about one unit per tick, toward 75 + 24 = 99.
            const int fakeProgressDuration = 24;

            fakeProgress.Changed += OnNextProgress;
            fakeProgress.Start(new FakeProgressOptions
            {
                MaxValue = fakeProgressDuration,
                TimeToReachMaxValue = TimeSpan.FromSeconds(fakeProgressDuration),
                UpdateInterval = TimeSpan.FromSeconds(1)
            });

            // Synchronous call; its exit code is turned into a Maybe so that an absent code can
            // take the Error branch below instead of going through ParseExitCode.
            var maybeExitCode = _processStarter.StartSigned(installerFile, installationInfo.InstallerCommandLineParameters, installationInfo.InstallInUserContext)
                .ToMaybe();

            var result = maybeExitCode.Match(installationInfo.ParseExitCode, () => InstallationResult.Error);

            TrackInstallEnd(installationInfo, maybeExitCode, result);

            // Unsubscribing before stopping means no further simulated value is forwarded once the
            // result is known.
            fakeProgress.Changed -= OnNextProgress;
            fakeProgress.Stop();

            return result;
        }

        private void TrackInstallStart(InstallationInfo installationInfo)
        {
            _logger.Information("Starting installation");
            _eventTracker.ComponentInstallStart(installationInfo);
        }

        private void TrackInstallEnd(InstallationInfo installationInfo, Maybe<int> maybeExitCode, InstallationResult result)
        {
            var exitCode = maybeExitCode.Match(code => code.ToString(), () => "None");
            _logger.Information("Installation finished with exit code {ExitCode}", exitCode);

            // Both Success and SuccessRestartRequired count as success for tracking; anything else
            // gets error text such as "Exit Code 5, result : Error", or "Exit Code None" without a
            // code.
            var isSuccess = result == InstallationResult.Success || result == InstallationResult.SuccessRestartRequired;
            var errorInformation = isSuccess ? null : $"Exit Code {exitCode}, result : {result}";
            // An absent exit code is reported as -1.
            _eventTracker.ComponentInstallEnd(installationInfo, isSuccess, maybeExitCode.ValueOr(-1), errorInformation);
        }
    }
}
