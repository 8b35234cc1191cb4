/*
 * Listens on the window message receiver for the activate identifier and, for each match, logs the
 * message and asks the application state to become visible. CommandLineArgsHandler drops this same
 * identifier, so activation never reaches the action dispatcher.
 */
using System;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.WinApi;
using Component = Dalrotia.Spotlight.Common.Utils.Logging.Component;

namespace Dalrotia.Spotlight.UI.Application.CommandLineActions
{
    internal static class ActivateCommandHandler
    {
        /// <summary>
        /// Messages are compared with ordinal, case-sensitive string equality.
        /// </summary>
        public const string ActivateMessageId = "/Activate";

        public static void Initialize(IWindowMessageReceiver messenger, IApplicationState appState)
        {
            messenger
                     .Where(x => x == ActivateMessageId)
                     .Subscribe(
                            message =>
                            {
                                LoggerFactory.GetLogger(typeof(ActivateCommandHandler), Component.Main).Information("Message received: {Message}", message);
                                appState.SetToVisible();
                            });
        }
    }
}
