/*
 * Builds persistent cache stores from injected services and the configured file name. Create is
 * marked with the export attribute and hands the configuration's FileName, along with every
 * dependency it received, to a new CacheDatabaseService. The telemetry host stays wrapped in Lazy
 * and is only passed along, so it is never resolved here.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.DiskSpace;
using Dalrotia.Spotlight.Common.Utils.Retries;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Caching.Database
{
    class PersistentStorageFactory
    {
        public PersistentStorageFactory(
            IPersistentCacheConfiguration cacheConfiguration,
            Lazy<ITelemetryServiceHost> telemetryService,
            IFileSystemBackend fileSystemBackend,
            IDiskSpaceProvider diskSpaceProvider,
            IRetryPolicyFactory retryPolicyFactory,
            IConditionAwaiter conditionAwaiter)
        {
            _cacheConfiguration = cacheConfiguration;
            _telemetryService = telemetryService;
            _fileSystemBackend = fileSystemBackend;
            _diskSpaceProvider = diskSpaceProvider;
            _retryPolicyFactory = retryPolicyFactory;
            _conditionAwaiter = conditionAwaiter;
        }

        /// <summary>
        /// Each call constructs a new CacheDatabaseService over the same file name, so two stores
        /// created here share one database file.
        /// </summary>
        [ExportEx]
        public IPersistentStorage Create() => new CacheDatabaseService(_cacheConfiguration.FileName, _telemetryService,
            _fileSystemBackend, _diskSpaceProvider, _retryPolicyFactory, _conditionAwaiter);

        private readonly IPersistentCacheConfiguration _cacheConfiguration;
        private readonly Lazy<ITelemetryServiceHost> _telemetryService;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IDiskSpaceProvider _diskSpaceProvider;
        private readonly IRetryPolicyFactory _retryPolicyFactory;
        private readonly IConditionAwaiter _conditionAwaiter;
    }
}
