/*
 * A Prism command that, each time it runs, asks the password manager URI source for the dashboard
 * address and tries to open it in the default browser. When the launcher reports failure, it logs
 * the absolute URI and shows an error message box.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    internal sealed class OpenDashboardCommand : DelegateCommand, IOpenDashboardCommand
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(OpenDashboardCommand));

        public OpenDashboardCommand(IPasswordManagerUri uri, IDefaultBrowserLauncher defaultBrowserLauncher, IMessageBox messageBox) : base(() =>
        {
            // The URI is fetched on every execution, not once at construction.
            var url = uri.GetDashboardUri();
            if (!defaultBrowserLauncher.Open(url))
            {
                Logger.Error("Cannot open url in browser: {Url}", url.AbsoluteUri);
                messageBox.ShowError(string.Empty, Resources.ResourceKeys.MsgErrorWiHasError);
            }
        })
        {
        }
    }
}
