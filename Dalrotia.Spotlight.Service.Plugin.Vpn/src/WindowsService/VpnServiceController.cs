/*
 * Starts, stops and restarts a Windows service through a services backend, and can wait for it to
 * reach a target state. Start and stop first read the current status and return early if the
 * service is already in the goal state. They send a command only from the opposite settled state,
 * then poll every 500 ms for up to 30 seconds. A failed status read or any other state throws,
 * while a rejected start or stop command only logs a warning and returns. Restart runs stop, then
 * start, with a cancellation check between them.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService
{
    [ExportEx(typeof(IVpnServiceController))]
    public class VpnServiceController : IVpnServiceController
    {
        private const string VpnServiceName = @"DalrotiaPhantomVPN";
        private readonly IServicesBackend _servicesBackend;
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnServiceController>(Component.VPN);

        public VpnServiceController(IServicesBackend servicesBackend)
        {
            _servicesBackend = servicesBackend;
        }

        public async Task StartVpnServiceAsync(CancellationToken cancellationToken)
        {
            // A failed status read throws, because the switch below needs a known status to choose
            // an action.
            if (!_servicesBackend.GetServiceStatus(VpnServiceName, out var serviceStatus))
            {
                throw new Exception("Unable to obtain Vpn service status.");
            }

            switch (serviceStatus)
            {
                case ServiceControllerStatus.Running:
                    _logger.Information("Vpn service already started.");
                    return;

                case ServiceControllerStatus.Stopped:
                    _logger.Information("Vpn service is stopped. Starting Vpn service...");
                    if (!_servicesBackend.StartService(VpnServiceName))
                    {
                        _logger.Warning("Unable to start Vpn service");
                        return;
                    }
                    // After a successful start request, control falls into the pending case so the
                    // method also waits for Running. A service that is already StartPending skips
                    // the request and only waits.
                    goto case ServiceControllerStatus.StartPending;

                case ServiceControllerStatus.StartPending:
                    await WaitForVpnServiceStatus(cancellationToken, ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    return;

                // Paused, StopPending and other states throw. For example, calling start while the
                // service is stopping fails instead of waiting.
                default:
                    throw new Exception("Unexpected Vpn service state.");
            }
        }

        public async Task StopVpnServiceAsync(CancellationToken cancellationToken)
        {
            if (!_servicesBackend.GetServiceStatus(VpnServiceName, out var serviceStatus))
            {
                throw new Exception("Unable to obtain Vpn service status.");
            }

            switch (serviceStatus)
            {
                case ServiceControllerStatus.Stopped:
                    _logger.Information("Vpn service already stopped.");
                    return;

                case ServiceControllerStatus.Running:
                    _logger.Information("Vpn service is running. Stopping Vpn service...");
                    if (!_servicesBackend.StopService(VpnServiceName))
                    {
                        _logger.Warning("Unable to stop Vpn service");
                        return;
                    }
                    // As in start, a successful stop request falls through to wait until the
                    // service reports Stopped.
                    goto case ServiceControllerStatus.StopPending;

                case ServiceControllerStatus.StopPending:
                    await WaitForVpnServiceStatus(cancellationToken, ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    return;

                default:
                    throw new Exception("Unexpected Vpn service state.");
            }
        }

        public async Task RestartVpnServiceAsync(CancellationToken cancellationToken)
        {
            await StopVpnServiceAsync(cancellationToken);
            // This check between the two steps prevents a restart from starting the service again
            // when cancellation arrived during the stop.
            cancellationToken.ThrowIfCancellationRequested();
            await StartVpnServiceAsync(cancellationToken);
        }

        public async Task WaitForVpnServiceRunning(CancellationToken cancellationToken)
        {
            await WaitForVpnServiceStatus(cancellationToken, ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// Polls until the status equals the target, cancellation is requested, or the timeout
        /// elapses. A failed status read counts as a wrong status and is retried. With a 30-second
        /// timeout that means roughly 60 checks before TimeoutException.
        /// </summary>
        private async Task WaitForVpnServiceStatus(CancellationToken cancellationToken, ServiceControllerStatus status, TimeSpan timeout)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            while (stopWatch.Elapsed < timeout)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (_servicesBackend.GetServiceStatus(VpnServiceName, out var serviceStatus) &&
                    serviceStatus == status)
                {
                    return;
                }

                // Passing the token lets cancellation interrupt the delay itself instead of
                // waiting out the full 500 ms.
                await Task.Delay(TimeSpan.FromMilliseconds(500), cancellationToken);
            }

            throw new System.TimeoutException("Vpn service did not reach the expected state in the allocated time frame.");
        }
    }
}
