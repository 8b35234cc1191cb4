/*
 * Turns an operation message named "vpn.command.enable" into a VPN connect request with default
 * arguments, logging both the request and the service's answer. Handle repeats the CanHandle name
 * check, so calling it directly with any other operation throws instead of returning false.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;

    using DryIocAttributes;

    using Serilog;

    /// <summary>
    /// Handles "vpn.command.enable" by asking the VPN service to connect with default arguments.
    /// </summary>
    [ExportEx(typeof(IPerformOperationHandler))]
    internal class VpnEnableHandler : IPerformOperationHandler
    {
        #region Static fields

        /// <summary>
        /// One logger shared by every instance of this handler.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger<VpnEnableHandler>();

        #endregion

        #region Members

        private readonly IVpnServiceHost _vpnService;

        #endregion

        #region Ctor

        public VpnEnableHandler(IVpnServiceHost vpnService)
        {
            _vpnService = vpnService;
        }

        #endregion

        #region IPerformOperationHandler Members

        /// <summary>
        /// The match ignores case and culture, so "VPN.Command.Enable" is accepted as well.
        /// </summary>
        public bool CanHandle(PerformOperation message) => message.OperationName.Equals("vpn.command.enable", StringComparison.InvariantCultureIgnoreCase);

        public bool Handle(PerformOperation message)
        {
            // A mismatched message is logged before the exception, so the operation name appears
            // in the log.
            if (!CanHandle(message))
            {
                Logger.Warning("Unable to handle {Message}", message);
                throw new ArgumentException("unsupported operation", nameof(message));
            }

            Logger.Information("Sending ConnectVpn message to VPN Service");

            // No fields are set on the argument object, so its own defaults decide how the
            // connection is made.
            var response = _vpnService.ConnectVpn(new VpnConnectionArgs());
            Logger.Information("ConnectVpn = {Result}", response.Response);
            // Any response other than Success, including a rejected request, is reported as not
            // handled, with no exception.
            return response.Response == Common.Interface.Response.EResponse.Success;
        }

        #endregion
    }
}
