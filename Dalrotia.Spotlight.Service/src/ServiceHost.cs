/*
 * Runs the service's components for the lifetime of the Windows service. StartServices runs the
 * startup migrations, opens the named-pipe connection host and then starts every start-stoppable
 * component in the background. Suspend and resume block until the manager finishes. StopServices
 * cancels the shared token, waits for the background startup, then closes the connection host and
 * stops the components.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

#endregion

namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// Exported to the DryIoc container under its own type, so its constructor dependencies are
    /// injected.
    /// </summary>
    [ExportEx(typeof(ServiceHost))]
    public sealed class ServiceHost : IDisposable
    {
        /// <summary>
        /// Shared by startup and resume, so that StopServices can cancel work still in progress.
        /// </summary>
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly IConnectionServiceHost _connectionServiceHost;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ServiceHost>();
        private readonly IStartStoppableManager _startStoppableManager;
        private readonly IEnumerable<IStartupMigration> _startupMigrations;
        private Task _startOtherServicesTask;

        public ServiceHost(
            IConnectionServiceHost connectionServiceHost,
            IStartStoppableManager startStoppableManager,
            IEnumerable<IStartupMigration> startupMigrations)
        {
            _connectionServiceHost = connectionServiceHost;
            _startStoppableManager = startStoppableManager;
            _startupMigrations = startupMigrations;
        }

        public void StartServices()
        {
            try
            {
                // Migrations finish, in enumeration order, before the pipe host starts. A throwing
                // migration skips the rest of startup, and the failure is only logged.
                _startupMigrations.ForEach(m => m.Run());

                _connectionServiceHost.Start(ProductDefinitions.HostConnectionPipeName);

                // Not awaited, so StartServices returns while components are still starting; the
                // task is kept so StopServices can wait for it.
                _startOtherServicesTask = _startStoppableManager.StartAllAsync(_cancel.Token);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to start services.");
            }
        }

        public void ResumeServices() => _startStoppableManager
            .ResumeAllAsync(_cancel.Token).ConfigureAwait(false).GetAwaiter().GetResult();

        public void SuspendServices() => _startStoppableManager
            .SuspendAllAsync().ConfigureAwait(false).GetAwaiter().GetResult();

        public void StopServices()
        {
            try
            {
                try
                {
                    _cancel.Cancel();
                    // A cancellation fault is expected here. Any other fault goes to the outer
                    // catch, which skips closing the connection host and stopping the components.
                    _startOtherServicesTask?.Wait();
                }
                catch (AggregateException e) when (e.InnerExceptions.Any(inner => inner is OperationCanceledException))
                {
                    // no reaction needed
                }

                _connectionServiceHost.Stop();

                _startStoppableManager.StopAllAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to stop services.");
            }
        }

        public void Dispose()
        {
            _cancel?.Dispose();
            // Task.Dispose throws if the task has not completed, so Dispose belongs after
            // StopServices has waited for it.
            _startOtherServicesTask?.Dispose();
        }
    }
}
