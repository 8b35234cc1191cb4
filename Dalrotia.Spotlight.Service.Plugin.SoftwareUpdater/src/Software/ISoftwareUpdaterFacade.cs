/*
 * Presents the software updater as one surface. Callers start scans, queue or cancel product
 * updates, and query the latest scan result, update state and update attempt. They can also
 * subscribe to events for scan progress, scan state, completion and per-product workflow-state
 * changes. Each query returns a Maybe.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using System;
    using System.Collections.Generic;
    using Dalrotia.Functional;
    using Common.Interface.Services.SoftwareUpdater;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;

    public interface ISoftwareUpdaterFacade
    {
        event EventHandler<int> ScanProgressChanged;

        event EventHandler<ScanState> ScanStateChanged;

        event EventHandler<ScanFinishedEventArgs> ScanFinished;

        event EventHandler<UpdateFinishedEventArgs> UpdateFinished;

        /// <summary>
        /// Carries a map from each affected product id to its new workflow state.
        /// </summary>
        event EventHandler<Dictionary<ProductIdentifier, AppWorkflowState>> UpdateStateChanged;

        event EventHandler<UpdateAttempt> LastUpdateAttemptChanged;

        Maybe<ScanState> GetScanState();

        Maybe<UpdateState> GetUpdateState();

        void StartScan(OperationSource source);

        void EnqueueUpdate(IEnumerable<ProductIdentifier> productIds, OperationSource source);

        void CancelQueuedUpdates();

        Maybe<UpdateAttempt> GetLastUpdateAttempt();

        /// <summary>
        /// Only returns a full-blown result filled with found products! Otherwise it's <c>null</c>
        /// </summary>
        Maybe<ScanResult> GetLastScanResult();
    }
}
