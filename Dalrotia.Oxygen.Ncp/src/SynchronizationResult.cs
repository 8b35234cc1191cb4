using System;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Oxygen.Ncp
{
    /// <summary>
    /// Contains the results after an NCP synchronization process completes.
    /// </summary>
    public sealed class SynchronizationResult
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="outcome">The synchronization outcome.</param>
        /// <param name="campaignIds">The affected campaign IDs.</param>
        /// <param name="timeStamp">The timestamp of the sync.</param>
        /// <param name="exception">An exception that occurred during sync and caused a failure.</param>

        public SynchronizationResult(MtsSyncOutcome outcome, DateTimeOffset? timeStamp = null, Exception exception = null, params CampaignId[] campaignIds)
        {
            // A null timestamp and exception are the defaults; campaignIds is an empty array when
            // none are passed, and null only if null is passed explicitly.
            Outcome = outcome;
            TimeStamp = timeStamp;
            Exception = exception;
            // The array is stored as given, so later changes by the caller show through
            // CampaignIds.
            CampaignIds = campaignIds;
        }

        /// <summary>
        /// The synchronization outcome.
        /// </summary>
        public MtsSyncOutcome Outcome { get; }

        /// <summary>
        /// The affected campaign IDs.
        /// </summary>
        public CampaignId[] CampaignIds { get; }

        /// <summary>
        /// An exception that occurred during synchronization and caused a failure.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// The timestamp of the synchronization.
        /// </summary>
        public DateTimeOffset? TimeStamp { get; }

        /// <summary>
        /// Indicates if the sync process was successful: no errors occurred.
        /// </summary>
        public bool IsSuccessful => Outcome == MtsSyncOutcome.Success
                                    || Outcome == MtsSyncOutcome.NoNewMessages
                                    || Outcome == MtsSyncOutcome.MtsRecordsUpdated
                                    || Outcome == MtsSyncOutcome.NothingNewToSync;
    }
}
