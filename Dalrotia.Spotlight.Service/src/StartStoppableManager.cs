/*
 * Drives the lifecycle of the service's components: it starts, stops, suspends and resumes the
 * registered managed services, and also starts a separate set of early-start services that it
 * never stops. Early-start services are started one at a time, highest Priority first, before any
 * managed service. Managed services are then dispatched together and awaited as a group. For each
 * operation, a service is matched against the sync or async form of that lifecycle interface, and
 * a service implementing neither is skipped. Synchronous per-service failures are logged inside
 * small wrappers, while faults from async implementations surface through the awaited group task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using LoggerFactory = Dalrotia.Spotlight.Common.Utils.Logging.LoggerFactory;

namespace Dalrotia.Spotlight.Service
{
    [ExportEx(typeof(IStartStoppableManager))]
    public class StartStoppableManager : IStartStoppableManager
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<StartStoppableManager>(Component.Service);
        /// <summary>
        /// Both sequences come in as DryIoc lazy enumerables, so services are resolved as they are
        /// enumerated, which happens inside the try blocks below where container failures can be
        /// caught.
        /// </summary>
        private readonly IEnumerable<IEarlyStartService> _earlyStartServices;
        private readonly IEnumerable<IManagedService> _managedServices;
        private readonly IContainer _container;
        private readonly ITaskRunner _taskRunner;

        public StartStoppableManager(LazyEnumerable<IEarlyStartService> earlyStartServices,
            LazyEnumerable<IManagedService> managedServices, IContainer container, ITaskRunner taskRunner)
        {
            _earlyStartServices = earlyStartServices;
            _managedServices = managedServices;
            _container = container;
            _taskRunner = taskRunner;
        }

        public Task StartAllAsync(CancellationToken cancellationToken)
        {
            _logger.Verbose("Start all services async");
            // Runs the whole start sequence on a pool thread, so the caller gets a task back
            // without waiting for the synchronous early starts.
            return _taskRunner.RunOnThreadPoolThread(async () =>
            {
                try
                {
                    // Early-start services start synchronously in descending Priority (e.g. 10,
                    // then 5, then 0). Cancellation is checked before each one, so a cancel skips
                    // the remaining ones but does not interrupt the one already running.
                    _earlyStartServices
                        .OrderByDescending(service => service.Priority)
                        .TakeWhile(_ => !cancellationToken.IsCancellationRequested)
                        .ForEach(service => service.Start());

                    // Returning here keeps managed services from starting after the early-start
                    // phase was cut short.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    
                    // Every managed service is dispatched before any is awaited, so they start
                    // concurrently. The cancellation check runs while WhenAll enumerates the
                    // sequence and skips services not yet reached.
                    await Task
                        .WhenAll(_managedServices
                            .TakeWhile(_ => !cancellationToken.IsCancellationRequested)
                            .Select(service => StartAsync(service, cancellationToken)));

                    _logger.Information("All services started");
                }
                catch (OperationCanceledException)
                {
                    _logger.Warning("Services start cancelled");
                }
                catch (ContainerException exception) when (exception.TryGetDetails(_container) is { } details &&
                                                           !string.IsNullOrEmpty(details))
                {
                    // Reached only when the container supplies non-empty details for the failure;
                    // otherwise the exception falls through to the generic handler below.
                    _logger.Error(exception, "Service start failed: {Details}", details);
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "Service start failed");
                }
            });
        }

        public async Task StopAllAsync()
        {
            _logger.Verbose("Stop all services async");

            try
            {
                // Stops take no token, and every managed service is visited. StopAsync catches its
                // own failures, so this catch mainly sees errors raised while enumerating the
                // services. Synchronous Stop calls run on this thread one after another as the
                // sequence is enumerated.
                await Task.WhenAll(_managedServices.Select(StopAsync));
                _logger.Information("All services stopped");
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to stop services.");
            }
        }

        public Task SuspendAllAsync()
        {
            _logger.Verbose("Suspend all services async");

            // Only ISuspendable services are touched, synchronously on the caller's thread, so the
            // returned task is already complete.
            _managedServices
                .OfType<ISuspendable>()
                .ForEach(Suspend);

            _logger.Information("All services suspended");
            
            return Task.CompletedTask;
        }

        public Task ResumeAllAsync(CancellationToken cancellationToken)
        {
            _logger.Verbose("Resume all services async");

            return _taskRunner.RunOnThreadPoolThread(async () =>
            {
                // Same dispatch as start: cancellation keeps later services from being resumed,
                // and faults from async resumers are not caught here but flow into the returned
                // task.
                await Task.WhenAll(_managedServices.TakeWhile(_ =>
                        !cancellationToken.IsCancellationRequested)
                    .Select(service => ResumeAsync(service, cancellationToken)));

                _logger.Information("All services resumed");
            });
        }

        private Task StartAsync(IManagedService service, CancellationToken cancellationToken)
        {
            _logger.Verbose("StartAsync: {Type} async:{IsAsync}", service.GetType().Name,
                service is IAsyncStartable);

            // Cases are tested in this order, so a service implementing both IStartable and
            // IAsyncStartable takes the synchronous path.
            switch (service)
            {
                case IStartable startable:
                    // The synchronous Start is moved to the pool so dispatch can continue with the
                    // next service; its exceptions are logged inside Start.
                    return _taskRunner.RunOnThreadPoolThread(() => Start(startable), cancellationToken);
                case IAsyncStartable asyncStartable:
                    // Not wrapped: a fault here propagates through WhenAll to the catch blocks in
                    // StartAllAsync.
                    return asyncStartable.StartAsync(cancellationToken);
            }

            return Task.CompletedTask;
        }

        private Task ResumeAsync(IManagedService service, CancellationToken cancellationToken)
        {
            _logger.Verbose("ResumeAsync: {Type} async:{IsAsync}", service.GetType().Name,
                service is IAsyncResumable);

            // Same precedence as StartAsync: IResumable wins over IAsyncResumable, and any other
            // service resumes as a no-op.
            switch (service)
            {
                case IResumable resumable:
                    return _taskRunner.RunOnThreadPoolThread(() => Resume(resumable), cancellationToken);
                case IAsyncResumable asyncResumable:
                    return asyncResumable.ResumeAsync(cancellationToken);
            }

            return Task.CompletedTask;
        }

        private async Task StopAsync(IManagedService service)
        {
            _logger.Verbose("StopAsync: {Type} async:{IsAsync}", service.GetType().Name,
                service is IAsyncStoppable);

            try
            {
                // Cancellation during a stop is swallowed silently, while any other exception is
                // logged with the service type, so stopping continues for the rest.
                switch (service)
                {
                    case IStoppable stoppable:
                        stoppable.Stop();
                        break;
                    case IAsyncStoppable asyncStoppable:
                        await asyncStoppable.StopAsync();
                        break;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to stop service {Type}", service.GetType().Name);
            }
        }

        private void Start(IStartable service)
        {
            try
            {
                service.Start();
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to start service {Type}", service.GetType().Name);
            }
        }

        private void Suspend(ISuspendable service)
        {
            _logger.Verbose("Suspend: {Type}", service.GetType().Name);

            // As in StopAsync, an OperationCanceledException is ignored without logging.
            try
            {
                service.Suspend();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to suspend service {Type}", service.GetType().Name);
            }
        }

        private void Resume(IResumable service)
        {
            try
            {
                service.Resume();
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to resume service {Type}", service.GetType().Name);
            }
        }
    }
}
