/*
 * Collects the results of remediation done during scanning into a thread-safe bag of Detection
 * records. The constructor attaches to the scanner's RemediationFinished event and Dispose
 * detaches it. Each non-generic item is recorded with its device path converted to a DOS path and
 * a repair status derived from its success flag and quarantine group id. Detections grows for the
 * object's lifetime, and nothing here clears it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    [TransientReuse]
    [ExportEx(typeof(IScannerRemediationListener))]
    internal class ScannerRemediationListener : IScannerRemediationListener, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScannerRemediationListener>(Component.Antivirus);
        /// <summary>
        /// ConcurrentBag allows concurrent adds and reads but does not keep insertion order.
        /// </summary>
        private readonly ConcurrentBag<Detection> _detections = new();
        private readonly IScannerApi _scannerApi;

        public ScannerRemediationListener(IScannerApi scannerApi)
        {
            _scannerApi = scannerApi;
            _scannerApi.RemediationFinished += OnFileRemediated;
        }

        public void Dispose()
        {
            _scannerApi.RemediationFinished -= OnFileRemediated;
        }

        /// <summary>
        /// Exposes the bag itself, so enumerating it gives a snapshot while Count still reflects
        /// later additions.
        /// </summary>
        public IReadOnlyCollection<Detection> Detections => _detections;

        private void OnFileRemediated(object? sender, RemediationItem e)
        {
            // A non-generic item with an empty or whitespace path is still recorded, with an empty
            // Path.
            var path = string.Empty;
            if (string.IsNullOrWhiteSpace(e.FilePath))
            {
                _logger.Warning("File path is empty");
            }
            else
            {
                path = PathUtils.DevicePathToDosPath(e.FilePath);
            }

            _logger.Verbose("Remediation finished RemediationItem: {@RemediationItem}", e);

            if (!e.IsGeneric)
            {
                AddRemediationItem(path, e);
            }
        }

        private void AddRemediationItem(string filePath, RemediationItem item)
        {
            // Example: a successful item with a group id gives QuarantineSucceeded, with a null or
            // empty id DeleteSucceeded, and any unsuccessful item gives Failed whatever its id.
            var repairStatus = string.IsNullOrEmpty(item.QuarantineGroupId) ? RepairStatus.DeleteSucceeded : RepairStatus.QuarantineSucceeded;

            _detections.Add(
                new Detection
                {
                    Path = filePath,
                    MalwareName = item.MalwareName,
                    RepairStatus = item.Success ? repairStatus : RepairStatus.Failed,
                    GroupId = item.QuarantineGroupId
                });
        }
    }
}
