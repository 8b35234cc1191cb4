using System;
using System.Diagnostics;
using System.IO;
using Dalrotia.Spotlight.Common.UpdateTracker;
using Dalrotia.Spotlight.Common.UpdateTracker.Utils;
using Microsoft.Win32;
using Xunit;

namespace Spotlight.Tests.UpdateTracker
{
    /// <summary>
    /// The update tracker's own steps: finding the update process and its exit code, the attempt
    /// bookkeeping in the registry, its arguments, and keeping an unsent event.
    /// </summary>
    public class UpdateTrackerTests : IDisposable
    {
        private const string UpdateKey = @"Software\Dalrotia\Security\Update";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tracker-" + Guid.NewGuid().ToString("N"));
        private readonly Logger _logger;

        public UpdateTrackerTests()
        {
            Directory.CreateDirectory(_folder);
            _logger = new Logger(null);
        }

        public void Dispose()
        {
            _logger.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void The_update_process_is_found_by_its_path_and_its_exit_code_read()
        {
            var updater = Path.Combine(_folder, "update-setup");
            File.Copy("/bin/sh", updater);
            var helper = new ProcessHelper(_logger);

            // The update runs until the test closes its input, so it is still there when looked for.
            using (var started = Process.Start(new ProcessStartInfo(updater, "-c \"read line; exit 7\"") { UseShellExecute = false, RedirectStandardInput = true }))
            {
                var process = helper.GetProcessByMainModulePath(updater, TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10));

                Assert.NotNull(process);
                started.StandardInput.Close();
                process.WaitForExit();
                Assert.Equal(7, helper.TryGetExitCode(process));
            }

            Assert.Null(helper.GetProcessByMainModulePath(Path.Combine(_folder, "never-started"), TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(200)));
        }

        [Fact]
        public void A_failed_attempt_counts_a_failure_and_records_the_version_tried_a_success_only_ends_the_attempt()
        {
            var createdRoot = Registry.LocalMachine.OpenSubKey(@"Software\Dalrotia") == null;
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(UpdateKey))
                {
                    key.SetValue("SpotlightUpdaterAttemptStarted", 1, RegistryValueKind.DWord);
                    key.SetValue("SpotlightUpdaterFailures", 2, RegistryValueKind.DWord);
                    key.SetValue("NewVersion", "2.4.1", RegistryValueKind.String);
                }

                new WeeklyUpdateStatsLite(_logger).TrackAttemptEnd(false);

                using (var key = Registry.LocalMachine.OpenSubKey(UpdateKey))
                {
                    Assert.Null(key.GetValue("SpotlightUpdaterAttemptStarted"));
                    Assert.Equal(3, key.GetValue("SpotlightUpdaterFailures"));
                    Assert.Equal("2.4.1", key.GetValue("AttemptedUpdateVersion"));
                }

                using (var key = Registry.LocalMachine.CreateSubKey(UpdateKey))
                {
                    key.SetValue("SpotlightUpdaterAttemptStarted", 1, RegistryValueKind.DWord);
                }

                new WeeklyUpdateStatsLite(_logger).TrackAttemptEnd(true);

                using (var key = Registry.LocalMachine.OpenSubKey(UpdateKey))
                {
                    Assert.Null(key.GetValue("SpotlightUpdaterAttemptStarted"));
                    Assert.Equal(3, key.GetValue("SpotlightUpdaterFailures"));
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(createdRoot ? @"Software\Dalrotia" : UpdateKey, false);
            }
        }

        [Fact]
        public void An_argument_is_its_exact_name_and_an_equals_sign_its_value_loses_surrounding_quotes()
        {
            var options = new ProgramOptions();

            Assert.True(options.TryExtractArg("ExecutablePath=\"C:\\Temp\\setup.exe\"", "ExecutablePath", out var value));
            Assert.Equal("C:\\Temp\\setup.exe", value);
            Assert.False(options.TryExtractArg("ExecutablePath =C:\\setup.exe", "ExecutablePath", out _));
            Assert.False(options.TryExtractArg("executablepath=C:\\setup.exe", "ExecutablePath", out _));
        }

        [Fact]
        public void An_unsent_event_is_kept_as_a_new_file_in_the_unsent_events_folder()
        {
            var postponed = Path.Combine(_folder, "postponed.evt");
            var unsent = Directory.CreateDirectory(Path.Combine(_folder, "unsent")).FullName;
            File.WriteAllText(postponed, "{\"event\":\"Spotlight Update End\"}");
            var fileUtils = new FileUtils(_logger);

            fileUtils.TryCopyUnsentEvent(postponed, unsent);
            fileUtils.TryCopyUnsentEvent(Path.Combine(_folder, "gone.evt"), unsent);

            var kept = Assert.Single(Directory.GetFiles(unsent));
            Assert.Equal(".evt", Path.GetExtension(kept));
            Assert.Equal(File.ReadAllText(postponed), File.ReadAllText(kept));
        }
    }
}
