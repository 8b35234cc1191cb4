/*
 * Connects to the VPN service as a messaging channel and returns null instead of throwing when it
 * cannot. ConnectAsync checks that the VPN app is installed, waits for the service to be running,
 * tries to start the service if the wait fails, and then creates the service interface named
 * "VPN". Each step logs and absorbs its own failures, so callers see only a null result.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Common;
using Dalrotia.Win.Messaging;
using DryIoc;
using DryIocAttributes;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService
{
    [ExportEx(typeof(IVpnServiceConnector))]
    public class VpnServiceConnector : IVpnServiceConnector
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnServiceConnector>(Component.Vpn);
        private readonly IVpnServiceController _vpnServiceController;
        private readonly IVpnServiceInterfaceFactoryWrapper _serviceInterfaceFactoryWrapper;
        private readonly IVpnApp _vpnInfo;

        public VpnServiceConnector(IContainer container, IVpnServiceController vpnServiceController,
                                   IVpnApp vpnInfo, IVpnServiceInterfaceFactoryWrapper serviceInterfaceFactoryWrapper)
        {
            _vpnInfo = vpnInfo;
            _vpnServiceController = vpnServiceController;
            _serviceInterfaceFactoryWrapper = serviceInterfaceFactoryWrapper;
        }

        public async Task<IService> ConnectAsync(CancellationToken cancellationToken)
        {
            if (!_vpnInfo.IsInstalled())
            {
                _logger.Warning("VPN is not installed.");
                return null;
            }

            // The start attempt runs only when the wait fails for any reason, including timeout or
            // cancellation. For example, if the wait times out and the start succeeds, the
            // interface is still created; null is returned only when both fail.
            if (!await TryWaitForVpnServiceStarted(cancellationToken)
                && !await TryStartVpnServiceAsync(cancellationToken))
            {
                return null;
            }

            return CreateVpnServiceInterface();
        }

        private async Task<bool> TryWaitForVpnServiceStarted(CancellationToken cancellationToken)
        {
            try
            {
                await _vpnServiceController.WaitForVpnServiceRunning(cancellationToken);
                return true;
            }
            catch (OperationCanceledException e)
            {
                _logger.Error(e, "Call to wait for the Vpn service start was cancelled.");
                return false;
            }
            catch (TimeoutException)
            {
                _logger.Information("Timeout waiting for Vpn service started.");
                return false;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to connect to the Vpn service.");
                return false;
            }
        }

        private async Task<bool> TryStartVpnServiceAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _vpnServiceController.StartVpnServiceAsync(cancellationToken);
                return true;
            }
            catch (OperationCanceledException e)
            {
                _logger.Error(e, "Call to start the Vpn service was cancelled.");
                return false;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to connect to the Vpn service.");
                return false;
            }
        }

        /// <summary>
        /// A timeout here returns null like any other failure. VpnService keeps that null channel
        /// until a shared-start signal triggers a reconnect.
        /// </summary>
        private IService CreateVpnServiceInterface()
        {
            try
            {
                return _serviceInterfaceFactoryWrapper.CreateServiceInterface("VPN");
            }
            catch (TimeoutException)
            {
                _logger.Information("VpnService pipe not yet available.");
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Failed to create communication channel with the Vpn service.");
            }
            return null;
        }
    }
}
