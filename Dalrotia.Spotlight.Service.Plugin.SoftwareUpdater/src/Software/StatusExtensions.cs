/*
 * Maps a raw updater Status onto the coarser states used elsewhere: scan state, update state, app
 * workflow state, and the product an update concerns. Each mapping checks CurrentOperation first,
 * so a status for another operation yields NotRunning, Unknown or null.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public static class StatusExtensions
    {
        /// <summary>
        /// Error code in a failed scan result that selects SubscriptionExpired.
        /// </summary>
        private const int ErrorCodeSubscriptionExpired = -17;

        public static ScanState ToScanState(this Status status)
        {
            if (status.CurrentOperation != Operation.Scan)
            {
                return ScanState.NotRunning;
            }

            // A failed result takes precedence over OperationState. A failure with code -17 gives
            // SubscriptionExpired, and any other or missing code gives Failed.
            if (status.ScanResult?.StateCode == ResultStateCode.Failure)
            {
                return status.ScanResult.Error?.Code == ErrorCodeSubscriptionExpired
                    ? ScanState.SubscriptionExpired
                    : ScanState.Failed;
            }

            // Without a failure, any state other than Running counts as Finished, even when no
            // scan result exists.
            return status.OperationState == OperationState.Running
                ? ScanState.Running
                : ScanState.Finished;
        }

        public static UpdateState ToUpdateState(this Status status)
        {
            if (status.CurrentOperation == Operation.Update && status.OperationState == OperationState.Running)
            {
                return UpdateState.Running;
            }

            return UpdateState.NotRunning;
        }

        public static AppWorkflowState ToAppWorkflowState(this Status status)
        {
            if (status.CurrentOperation != Operation.Update)
            {
                return AppWorkflowState.Unknown;
            }

            if (status.OperationState == OperationState.Running)
            {
                return AppWorkflowState.Updating;
            }

            if (status.UpdateResult == null)
            {
                return AppWorkflowState.Unknown;
            }

            // RestartRequired is checked before the state code, so a failed result that needs a
            // restart still reports RestartRequired.
            return status.UpdateResult.RestartRequired ? AppWorkflowState.RestartRequired :
                status.UpdateResult.StateCode != ResultStateCode.Success ? AppWorkflowState.Failed :
                AppWorkflowState.UpToDate;
        }

        public static ProductIdentifier GetUpdateProductId(this Status status)
        {
            if (status.CurrentOperation != Operation.Update)
            {
                return null;
            }

            // While the update runs, the product comes from the progress report, and afterwards
            // from the result. If either is missing, the result is null.
            if (status.OperationState == OperationState.Running)
            {
                return status.UpdateProgress?.Product;
            }

            return status.UpdateResult?.Product;
        }
    }
}
