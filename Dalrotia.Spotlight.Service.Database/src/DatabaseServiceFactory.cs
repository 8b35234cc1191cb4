/*
 * Creates a DatabaseService for a given file and read-only mode, passing along the telemetry,
 * file-system, disk-space and retry dependencies it received, so callers can open several database
 * files.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.DiskSpace;
using Dalrotia.Spotlight.Common.Utils.Retries;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Database;

[ExportEx(typeof(IDatabaseServiceFactory))]
public class DatabaseServiceFactory : IDatabaseServiceFactory
{
    private readonly Lazy<ITelemetryServiceHost>  _telemetryService;
    private readonly IFileSystemBackend _fileSystemBackend;
    private readonly IDiskSpaceProvider _diskSpaceProvider;
    private readonly IRetryPolicyFactory _retryPolicyFactory;

    public DatabaseServiceFactory(Lazy<ITelemetryServiceHost> telemetryService, IFileSystemBackend fileSystemBackend, IDiskSpaceProvider diskSpaceProvider, IRetryPolicyFactory retryPolicyFactory)
    {
        _telemetryService = telemetryService;
        _fileSystemBackend = fileSystemBackend;
        _diskSpaceProvider = diskSpaceProvider;
        _retryPolicyFactory = retryPolicyFactory;
    }
    
    /// <summary>
    /// Each call returns a new instance with its own lock, so two services on the same file do not
    /// serialise each other.
    /// </summary>
    public IDatabaseService CreateDatabaseService(string dbFileName, bool readOnly = false)
    {
        return new DatabaseService(dbFileName, _telemetryService, _fileSystemBackend, _diskSpaceProvider, _retryPolicyFactory, readOnly);
    }
}
