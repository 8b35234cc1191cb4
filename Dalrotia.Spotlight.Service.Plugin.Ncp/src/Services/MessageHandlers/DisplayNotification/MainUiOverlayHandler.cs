/*
 * Shows NCP notifications whose context is MainUiOverlay as an overlay alert through the UI
 * launcher, unless the main UI application is already running. Messages in any other context
 * return Unhandled so another handler can take them.
 */
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    [ExportEx(typeof(IDisplayNotificationHandler), IfAlreadyExported.AppendNotKeyed)]
    internal class MainUiOverlayHandler : IDisplayNotificationHandler
    {
        private readonly IUiLauncher _uiLauncher;
        private readonly IRunningApplicationDetector _runningApplicationDetector;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<MainUiOverlayHandler>(Component.NCP);

        public MainUiOverlayHandler(IUiLauncher uiLauncher, IRunningApplicationDetector runningApplicationDetector)
        {
            _uiLauncher = uiLauncher;
            _runningApplicationDetector = runningApplicationDetector;
        }

        public HandleResult TryHandle(Oxygen.Ncp.Commands.DisplayNotificationMessage message, DisplayContext displayContext, SessionId sessionId)
        {
            if (displayContext != DisplayContext.MainUiOverlay)
            {
                return HandleResult.Unhandled;
            }

            // When the main UI is running, the result is HandledUnsuccessfully: this handler
            // claims the message but shows nothing.
            if (_runningApplicationDetector.IsApplicationRunning(ProductDefinitions.MainUiFileName))
            {
                _logger.Information("Main UI is running, not showing the overlay alert");
                return HandleResult.HandledUnsuccessfully;
            }

            _logger.Information("Showing the overlay alert...");
            // The overlay is launched with only the message id, not the whole message.
            _uiLauncher.ShowMainUiOverlayAlert(message.MtsMessageID);
            return HandleResult.HandledSuccessfully;
        }
    }
}
