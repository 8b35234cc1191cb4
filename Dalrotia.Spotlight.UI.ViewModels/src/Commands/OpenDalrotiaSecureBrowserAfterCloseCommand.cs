/*
 * Defers launching the installed secure browser until the application is about to exit.
 * ExecuteAsync only subscribes to BeforeApplicationExit and returns a completed task. When the
 * event fires, the handler holds off exit, looks the browser up among the installed browsers,
 * starts it with no arguments and sends a telemetry event with the outcome. If no such browser is
 * found, only a debug message is written and no telemetry is sent.
 */
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Lifetime;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class OpenDalrotiaSecureBrowserAfterCloseCommand : ICommandLineAction
    {
        private readonly IInstalledBrowsers _installedBrowsers;
        private readonly IProcessStarter _processStarter;
        private readonly IApplicationLifetime _applicationLifetime;
        private readonly ITelemetry _telemetry;
        private readonly IFileSystemBackend _fileSystem;
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpenDalrotiaSecureBrowserAfterCloseCommand>();

        public OpenDalrotiaSecureBrowserAfterCloseCommand(
            IInstalledBrowsers installedBrowsers,
            IProcessStarter processStarter,
            IApplicationLifetime applicationLifetime,
            ITelemetry telemetry,
            IFileSystemBackend fileSystem)
        {
            _installedBrowsers = installedBrowsers;
            _processStarter = processStarter;
            _applicationLifetime = applicationLifetime;
            _telemetry = telemetry;
            _fileSystem = fileSystem;
        }

        public CommandLineActionId ActionId => CommandLineActionId.OpenDalrotiaSecureBrowserAfterClose;

        public Task ExecuteAsync(string parameter)
        {
            // Each call adds another handler, and nothing here unsubscribes it, so every execution
            // leads to one launch attempt at exit.
            _applicationLifetime.BeforeApplicationExit += (s, e) => OpenDalrotiaSecureBrowser();
            return Task.CompletedTask;
        }

        private void OpenDalrotiaSecureBrowser()
        {
            // The disposable from PreventApplicationExit lives until the method returns, so exit
            // prevention covers both the process start and the telemetry send.
            using var keepApplicationRunning = _applicationLifetime.PreventApplicationExit();
            GetDalrotiaBrowserExecutablePath()
                .Match(executablePath =>
                    {
                        // StartAndForget gets an empty argument string and returns a bool, which
                        // becomes the Success or Failure value of the Result property.
                        var startSucceeded = _processStarter.StartAndForget(executablePath, string.Empty);
                        _telemetry.CreateEvent("Spotlight Secure Browser Opened")
                            .WithProperty("Source", "AfterInstall")
                            .WithProperty("Result", startSucceeded ? "Success" : "Failure")
                            .Send();
                    },
                    () => _logger.Debug("Dalrotia Secure Browser is not installed."));
        }

        private Maybe<string> GetDalrotiaBrowserExecutablePath()
        {
            // GetBrowserData is called for installed executables. Entries that come back null fail
            // the null-conditional type check and never match. FirstOrNone yields the first entry
            // of the secure-browser type.
            var browserData = _installedBrowsers.Select(executable => executable.GetBrowserData(_fileSystem))
                .FirstOrNone(browser => browser?.Type == BrowserType.DalrotiaSecureBrowser);
            return browserData.Select(browser => browser.ExecutablePath);
        }
    }
}
