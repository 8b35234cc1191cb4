/*
 * Keeps one install telemetry record in an install.result file under the application path. Store
 * writes it as JSON, and RetrieveAndRemove reads it back once. Failures in either are logged
 * instead of thrown.
 */
using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Setup
{
    [ExportEx(typeof(IInstallEventStorage))]
    [ExportEx(typeof(IInstallEventDataProvider))]
    internal class InstallEventStorage : IInstallEventStorage, IInstallEventDataProvider
    {
        private static readonly string InstallResultFileName = Path.Combine(ProductDefinitions.AppPath, "install.result");
        private readonly IFileSystemBackend _fileSystem;
        private readonly IJsonConverter _jsonConverter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<InstallEventStorage>();

        public InstallEventStorage(IFileSystemBackend fileSystem, IJsonConverter jsonConverter)
        {
            _fileSystem = fileSystem;
            _jsonConverter = jsonConverter;
        }

        public void Store(InstallTelemetryData data)
        {
            try
            {
                // Serialization sits inside the try, so a failure there is logged as well and no
                // file is written.
                var jsonData = _jsonConverter.SerializeObject(data);
                _fileSystem.WriteAllText(InstallResultFileName, jsonData);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to store an install event");
            }
        }

        public Maybe<InstallTelemetryData> RetrieveAndRemove()
        {
            // A missing file returns None without logging.
            if (!_fileSystem.FileExists(InstallResultFileName)) return Maybe.None;

            try
            {
                var jsonData = _fileSystem.ReadAllText(InstallResultFileName);
                // The file is deleted before parsing, so content that fails to deserialize is
                // logged and lost rather than retried. If reading throws, the file remains for the
                // next call.
                _fileSystem.DeleteFile(InstallResultFileName);

                return _jsonConverter.Deserialize<InstallTelemetryData>(jsonData);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to parse installation result");
                return Maybe.None;
            }
        }
    }
}
