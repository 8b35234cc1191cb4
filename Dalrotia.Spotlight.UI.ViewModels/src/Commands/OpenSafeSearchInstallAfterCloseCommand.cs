/*
 * Defers opening the SafeSearch extension install page until the application is about to exit.
 * ExecuteAsync subscribes a handler to BeforeApplicationExit and returns at once. The handler
 * finds the installed browser of type BrowserType.GoogleChrome, starts it with the fixed install
 * URL as its argument and reports the start result to telemetry. With no such browser it only logs
 * at debug level.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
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
    public class OpenSafeSearchInstallAfterCloseCommand : ICommandLineAction
    {
        private readonly IInstalledBrowsers _installedBrowsers;
        private readonly IProcessStarter _processStarter;
        private readonly IApplicationLifetime _applicationLifetime;
        private readonly ITelemetry _telemetry;
        private readonly IFileSystemBackend _fileSystem;
        /// <summary>
        /// The AbsoluteUri form of this Uri is passed as the browser's command-line argument, so
        /// its query string is part of the page that gets opened.
        /// </summary>
        private readonly Uri _safeSearchUrl = new Uri("https://extensions.vendor.example/get-safesearch?installSource=SPTL");
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpenSafeSearchInstallAfterCloseCommand>();

        public OpenSafeSearchInstallAfterCloseCommand(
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

        public CommandLineActionId ActionId => CommandLineActionId.OpenSafeSearchInstallAfterClose;
        public Task ExecuteAsync(string parameter)
        {
            // Each execution attaches one more handler, so running the action twice opens the page
            // twice at exit.
            _applicationLifetime.BeforeApplicationExit += (s, e) => OpenSafeSearchInstallPage();
            return Task.CompletedTask;
        }

        internal void OpenSafeSearchInstallPage()
        {
            // Held until the method returns, keeping exit prevention in place while the browser
            // starts and telemetry is sent.
            using var keepApplicationRunning = _applicationLifetime.PreventApplicationExit();
            // FirstOrDefault returns null when nothing matches. The null-conditional check also
            // skips executables whose GetBrowserData result is null.
            var chrome = _installedBrowsers.Select(executable => executable.GetBrowserData(_fileSystem))
                .FirstOrDefault(browser => browser?.Type == BrowserType.GoogleChrome);
            if (chrome != null)
            {
                var startSucceeded = _processStarter.StartAndForget(chrome.ExecutablePath, _safeSearchUrl.AbsoluteUri);
                _telemetry.CreateEvent("SafeSearch Extension Install Page Opened")
                    .WithProperty(new TelemetryEventProperty("Result", startSucceeded ? "Success" : "Failure"))
                    .Send();
            }
            else
            {
                _logger.Debug("Google chrome is not installed. Skipping showing SafeSearch install page");
            }
        }
    }
}
