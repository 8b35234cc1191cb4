/*
 * Handles the "securebrowser.install" operation by starting the secure browser installation and
 * then opening the secure browser page in the UI. The operation name is matched ignoring case. The
 * "makedefault" parameter must hold text that Boolean.Parse accepts, and that flag goes to the
 * install engine with the VPN purchase confirmation run source. Invalid input ends in an
 * exception, and a completed call returns true.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
    using Dalrotia.Spotlight.Service.Core.Utils;
    using Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Installer;

    using DryIocAttributes;

    using Serilog;

    [ExportEx(typeof(IPerformOperationHandler))]
    internal sealed class SecureBrowserInstallHandler : IPerformOperationHandler
    {
        #region Static fields

        private static readonly ILogger Logger = LoggerFactory.GetLogger<SecureBrowserInstallHandler>();

        #endregion

        #region Constants

        private const string CommandName = "securebrowser.install";
        private const string MakeDefaultParameter = "makedefault";

        #endregion

        #region Members

        private readonly ISecureBrowserInstallEngine _secureBrowserInstallEngine;
        private readonly IUiLauncher _uiLauncher;

        #endregion

        #region Ctor

        public SecureBrowserInstallHandler(
            ISecureBrowserInstallEngine secureBrowserInstallEngine,
            IUiLauncher uiLauncher)
        {
            _secureBrowserInstallEngine = secureBrowserInstallEngine;
            _uiLauncher = uiLauncher;
        }

        #endregion

        #region IPerformOperationHandler Members

        public bool CanHandle(PerformOperation message)
        {
            return message.OperationName.Equals(CommandName, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool Handle(PerformOperation message)
        {
            // Handle checks CanHandle again and throws instead of returning false, so callers are
            // expected to call CanHandle first.
            if (!CanHandle(message))
            {
                Logger.Warning(
                    "Unable to handle {@PerformOperation} with ParamCount {Count}",
                    message,
                    message.Parameters.Length);
                throw new ArgumentException("unsupported operation", nameof(message));
            }

            // Returns null when the parameter is missing and throws when it appears more than
            // once.
            var makeDefaultString = message.Parameters.GetStringOrDefault(MakeDefaultParameter);

            if (string.IsNullOrEmpty(makeDefaultString))
            {
                Logger.Warning(
                    "{MakeDefault} parameter is empty. Invalid parameter for operation {Operation}",
                    MakeDefaultParameter, message.OperationName);
                throw new ArgumentException("securebrowser.install: Operation parameter makedefault is missing");
            }
            // Boolean.Parse accepts only "true" or "false", ignoring case and surrounding
            // whitespace. Values such as "1" or "yes" throw FormatException.
            var makeDefault = Boolean.Parse(makeDefaultString);

            Logger.Information("handling {Command} {MakeDefault} = {BoolVal} ( as string {Value})",
                CommandName,
                MakeDefaultParameter,
                makeDefault,
                makeDefaultString);

            // The engine starts before the UI page opens. If Start throws, the page is not shown
            // and the exception reaches the caller.
            _secureBrowserInstallEngine.Start(makeDefault, RunSource.VpnPurchaseConfirmation);

            _uiLauncher.ShowSecureBrowserPage();

            return true;
        }

        #endregion
    }
}
