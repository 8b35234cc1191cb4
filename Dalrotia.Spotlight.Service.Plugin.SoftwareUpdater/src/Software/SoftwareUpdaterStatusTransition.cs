/*
 * Compares two consecutive updater statuses and tells which kinds of change happened between them
 * for scan and update operations. OldStatus may be null, meaning there was no earlier status, and
 * then the operation always counts as updated. NewStatus must not be null. The scan and update
 * flags build on IsOperationUpdated.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public class SoftwareUpdaterStatusTransition
    {
        public SoftwareUpdaterStatusTransition(Status oldStatus, Status newStatus)
        {
            NewStatus = Guard.NotNull(newStatus, "newStatus");
            OldStatus = oldStatus;
        }

        public Status OldStatus { get; }

        public Status NewStatus { get; }

        /// <summary>
        /// Example: Scan/Running followed by Scan/Running gives false, while Scan/Running followed
        /// by Update/Running gives true.
        /// </summary>
        public bool IsOperationUpdated => (OldStatus == null ||
                                           OldStatus.OperationState != NewStatus.OperationState ||
                                           NewStatus.CurrentOperation != OldStatus.CurrentOperation);

        public bool IsScanStateChanged => IsOperationUpdated &&
                                          (NewStatus.CurrentOperation == Operation.Scan ||
                                           OldStatus?.CurrentOperation == Operation.Scan);

        /// <summary>
        /// Only a running scan can report progress. A missing new value reads as 0, so a new 0
        /// against an old null counts as a change.
        /// </summary>
        public bool IsScanProgressUpdated => NewStatus.ToScanState() == ScanState.Running &&
                                             (IsOperationUpdated || (NewStatus.ScanProgress.Value.GetValueOrDefault() != OldStatus?.ScanProgress?.Value));

        public bool IsScanFinished => NewStatus.ScanResult != null;

        /// <summary>
        /// Applies when either side is an update. Inside one running update it also fires when the
        /// reported product changes, for example when progress moves to the next product.
        /// </summary>
        public bool IsUpdateStateChanged => (NewStatus.CurrentOperation == Operation.Update ||
                                             OldStatus?.CurrentOperation == Operation.Update) &&
                                            (IsOperationUpdated ||
                                             !Equals(OldStatus?.GetUpdateProductId(), NewStatus.GetUpdateProductId()));

        public bool IsUpdateFinished => NewStatus.UpdateResult != null;
    }
}
