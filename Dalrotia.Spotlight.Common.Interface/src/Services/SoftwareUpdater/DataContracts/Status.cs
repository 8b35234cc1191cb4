/*
 * Snapshot of the software updater's current activity: which operation runs, its state, and the
 * matching progress or result. Each static factory sets the operation and state and fills only the
 * one payload that fits, leaving the others null. A reader should therefore pick the payload from
 * CurrentOperation and OperationState rather than probing every field.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class Status
    {
        [DataMember]
        public Operation CurrentOperation
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable: Idle leaves it null, while the other four factories set InProgress or
        /// Finished.
        /// </summary>
        [DataMember]
        public OperationState? OperationState
        {
            get;
            set;
        }

        //UPDATE
        [DataMember]
        public UpdateResult UpdateResult
        {
            get;
            set;
        }

        //SCAN
        [DataMember]
        public ScanResult ScanResult
        {
            get;
            set;
        }

        [DataMember]
        public ScanProgress ScanProgress
        {
            get;
            set;
        }

        [DataMember]
        public UpdateProgress UpdateProgress
        {
            get;
            set;
        }

        /// <summary>
        /// Scan running: only ScanProgress is set, and ScanResult stays null.
        /// </summary>
        public static Status Scanning(ScanProgress progress)
        {
            return new Status
            {
                CurrentOperation = DataContracts.Operation.Scanning,
                OperationState = DataContracts.OperationState.InProgress,
                ScanProgress = progress
            };
        }

        /// <summary>
        /// Scan done: only ScanResult is set, and ScanProgress stays null.
        /// </summary>
        public static Status ScanFinished(ScanResult scanResult)
        {
            return new Status
            {
                CurrentOperation = DataContracts.Operation.Scanning,
                OperationState = DataContracts.OperationState.Finished,
                ScanResult = scanResult
            };
        }

        /// <summary>
        /// Update running: only UpdateProgress is set, and it may name the product being updated.
        /// </summary>
        public static Status Updating(UpdateProgress progress)
        {
            return new Status
            {
                CurrentOperation = DataContracts.Operation.Updating,
                OperationState = DataContracts.OperationState.InProgress,
                UpdateProgress = progress
            };
        }

        /// <summary>
        /// Update done: only UpdateResult is set, and UpdateProgress stays null.
        /// </summary>
        public static Status UpdateFinished(UpdateResult updateResult)
        {
            return new Status
            {
                CurrentOperation = DataContracts.Operation.Updating,
                OperationState = DataContracts.OperationState.Finished,
                UpdateResult = updateResult
            };
        }

        /// <summary>
        /// Sets only CurrentOperation, to None; OperationState and all four payloads stay null.
        /// </summary>
        public static Status Idle()
        {
            return new Status
            {
                CurrentOperation = DataContracts.Operation.None               
            };
        }
    }
}
