/*
 * Pushes the app info gathered from every registered IAppInfoProvider to the backend, either once
 * with a given token through InitializeAppInstancesAsync or on schedule through Execute. Both
 * paths build a resource manager from the factory and hand one of its methods to ProcessAsync.
 * ProcessAsync runs that method at once for each provider that returns info. The scheduled path
 * first resolves the backend device id and logs every failure, while the token path lets
 * exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.Core.AppInstances;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances
{
    [ExportEx(typeof(IAppInstanceInitializer))]
    [ExportEx(typeof(ISchedulerExecutor))]
    internal class AppInstanceSynchronizer : IAppInstanceInitializer, ISchedulerExecutor
    {
        private readonly IAppInstanceResourceManagerFactory _appInstanceResourceManagerFactory;
        private readonly IBackendDeviceIdProvider _backendDeviceIdProvider;
        private readonly ITaskRunner _taskRunner;
        private readonly IAppInfoProvider[] _appInstanceInfoProviders;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AppInstanceSynchronizer>();

        public AppInstanceSynchronizer(
            IAppInstanceResourceManagerFactory appInstanceResourceManagerFactory,
            IBackendDeviceIdProvider backendDeviceIdProvider,
            ITaskRunner taskRunner,
            IEnumerable<IAppInfoProvider> appInstanceInfoProviders)
        {
            _appInstanceResourceManagerFactory = appInstanceResourceManagerFactory;
            _backendDeviceIdProvider = backendDeviceIdProvider;
            _taskRunner = taskRunner;
            // Providers are copied into an array once, so each later run uses the same set without
            // enumerating the injected sequence again.
            _appInstanceInfoProviders = Guard.NotNull(appInstanceInfoProviders, nameof(appInstanceInfoProviders))
                .ToArray();
        }

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.UpdateAppInstances];

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            // Execute returns true at once; the update runs on a thread-pool thread and reports
            // errors only through the log.
            _taskRunner.StartOnThreadPoolThread(UpdateAppInstancesAsync);

            return true;
        }

        public async Task InitializeAppInstancesAsync(OAuthToken token)
        {
            var manager = _appInstanceResourceManagerFactory.CreateForToken(token);

            await ProcessAsync(manager.CreateAsync);
        }

        private async Task UpdateAppInstancesAsync()
        {
            try
            {
                var manager = _appInstanceResourceManagerFactory.CreateDefault();
                // A missing device id throws here and lands in the general catch below, where it
                // is logged as an error.
                var deviceId = (await _backendDeviceIdProvider.GetDeviceIdAsync()).ValueOrThrow(
                    "Failed to update app instances. Unable to get device id");

                await ProcessAsync(instance => manager.UpdateOrCreateAsync(deviceId, instance));
            }
            catch (HttpRequestException e)
            {
                _logger.Warning(e, "Failed to update app-instances due to a failed connection.");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to update app-instances");
            }
        }

        private async Task ProcessAsync(Func<AppInfo, Task> appInstanceInfoAction)
        {
            // Providers that return no info are skipped. The remaining calls run concurrently, and
            // a failure in any of them faults the whole await once all have finished.
            await Task.WhenAll(
                _appInstanceInfoProviders
                    .Select(provider => provider.GetInfo())
                    .GetItemsWithValue()
                    .Select(appInstanceInfoAction));
        }
    }
}
