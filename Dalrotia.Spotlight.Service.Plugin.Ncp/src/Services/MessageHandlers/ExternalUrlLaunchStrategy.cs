/*
 * Opens an external URL in the default browser inside the active user session. It resolves the
 * session id through the impersonation service and hands the URI and session to the browser
 * launcher. When no active session is available, it logs an error and reports failure rather than
 * throwing.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Logging;

    using DryIocAttributes;

    using Serilog;

    [UsedImplicitly]
    [ExportEx(typeof(IExternalUrlLaunchStrategy))]
    [TransientReuse]
    internal sealed class ExternalUrlLaunchStrategy : IExternalUrlLaunchStrategy
    {
        private readonly IImpersonate _impersonate;
        private readonly IDefaultBrowserLauncher _browserLauncher;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ExternalUrlLaunchStrategy>();

        public ExternalUrlLaunchStrategy(IImpersonate impersonate, IDefaultBrowserLauncher browserLauncher)
        {
            this._impersonate = impersonate;
            this._browserLauncher = browserLauncher;
        }

        public bool TryLaunch(Uri uri)
        {
            // Match runs the first lambda with the session id when one is present. Otherwise it
            // runs the second, so the result is either the launcher's own success flag or false.
            var success = this._impersonate.GetActiveSessionId()
                .Match(
                    sessionId => this._browserLauncher.Open(uri, sessionId),
                    () =>
                        {
                            this._logger.Error("Cannot get active session id to open the url");
                            return false;
                        });

            return success;
        }
    }
}
