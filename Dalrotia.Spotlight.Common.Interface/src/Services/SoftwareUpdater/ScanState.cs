/*
 * Distinct scan states run from 0 to 7, Idle through Timeout. The aliases after them reuse those
 * values, so Done compares equal to Finished.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public enum ScanState
    {
        Idle,
        Scanning,
        Finished,
        Failed,
        FailedNoInternetConnection,
        Issue,
        Cancelled,
        Timeout,

        // Names the software updater service and UI use for the states above.
        NotRunning = Idle,
        NotStarted = Idle,
        Running = Scanning,
        Progress = Scanning,
        Done = Finished,
        Succeeded = Finished,
        Ok = Finished,
        Error = Failed,
        ErrorGeneral = Failed,
        SubscriptionExpired = Failed,
        ErrorNetwork = FailedNoInternetConnection,
        /// <summary>
        /// Numbering continues from ConnectionRefused, which is 4, so a member added after this
        /// line without a value would get 5 and equal Issue.
        /// </summary>
        ConnectionRefused = FailedNoInternetConnection
    }
}
