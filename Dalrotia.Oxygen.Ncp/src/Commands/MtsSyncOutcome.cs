namespace Dalrotia.Oxygen.Ncp.Commands
{
    /// <summary>
    ///     Used to track the outcome of a MTS sync.
    /// </summary>
    public enum MtsSyncOutcome
    {
        /// <summary>
        /// Default value, so an outcome that was never set reads as Unknown.
        /// </summary>
        Unknown,

        /// <summary>
        ///     Update message data was successful
        /// </summary>
        Success,

        /// <summary>
        ///     Failed to records to storage.
        /// </summary>
        StorageFailure,

        /// <summary>
        ///     There was no new updated message data. everything was fine, MTS did not have to
        ///     re-download anything
        /// </summary>
        NoNewMessages,

        /// <summary>
        ///     MTS records just change, no actual download was required
        /// </summary>
        MtsRecordsUpdated,

        /// <summary>
        ///     Failure to retrieve bridge
        /// </summary>
        NoBridgeFound,

        /// <summary>
        ///     A statistically significant event, like a crash
        /// </summary>
        Exception,

        /// <summary>
        /// The evaluator outcomes below are separate values from Exception, so callers can tell
        /// which step of the sync failed.
        /// </summary>
        NoEvaluatorFound,

        NoCampaignIdFound,

        CannotFindEvaluator,

        EvaluatorFailure,

        /// <summary>
        /// The trailing comma allows new values to be added after this one.
        /// </summary>
        NothingNewToSync,
    }
}
