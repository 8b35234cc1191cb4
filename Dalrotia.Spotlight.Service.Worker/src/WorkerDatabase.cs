/*
 * Provides the worker process with its own database service, stored as worker.brain.db under the
 * application path. It passes the injected telemetry, file system, disk space and retry
 * dependencies and a fixed false flag to DatabaseService. The export attribute lets the attributed
 * container registration expose it as IWorkerDatabase.
 */
using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.DiskSpace;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker
{
    [ExportEx(typeof(IWorkerDatabase))]
    internal class WorkerDatabase : DatabaseService, IWorkerDatabase
    {
        /// <summary>
        /// Recomputed on every access from ProductDefinitions.AppPath, so the file follows whatever
        /// that path returns when the constructor runs.
        /// </summary>
        private static string DbFilePath =>
            Path.Combine(ProductDefinitions.AppPath, "worker.brain.db");

        public WorkerDatabase(
            Lazy<ITelemetryServiceHost> telemetryService,
            IFileSystemBackend fileSystemBackend,
            IDiskSpaceProvider diskSpaceProvider,
            IRetryPolicyFactory retryPolicyFactory)
            : base(
                  DbFilePath,
                  telemetryService,
                  fileSystemBackend,
                  diskSpaceProvider,
                  retryPolicyFactory,
                  false)
        { }
    }
}
