/*
 * Defines response codes 0 to 20 shared by service and UI, and many alias names that each equal
 * one of those codes. Only the number is kept, so any alias reads back as its base code.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using System;

    /// <summary>
    /// Serializable; keep the explicit numbers. Zero is Error, so a default value means failure.
    /// </summary>
    [Serializable]
    public enum EResponse : int
    {
        Error = 0,
        Ok = 1,
        Denied = 2,
        Finished = 3,
        InProgress = 4,
        Initializing = 5,
        Busy = 6,
        Invalid = 7,
        ConnectionError = 8,
        Disconnected = 9,
        Cancelling = 10,
        Cancelled = 11,
        /// <summary>
        /// False is a response code of its own, separate from Error.
        /// </summary>
        False = 12,
        RequestTimeout = 13,
        Conflict = 14,
        Sent = 15,
        NoChanges = 16,
        NoExistence = 17,
        WaitingNotRequired = 18,
        NotAvailable = 19,
        Unsupported = 20,

        // Other names the service and the UI use for the codes above.
        Success = Ok,
        Successful = Ok,
        SUCCESS = Ok,
        RESPONSE_SUCCESS = Ok,
        OK = Ok,
        Succeeded = Ok,
        NoError = Ok,
        Done = Ok,
        Started = Ok,
        /// <summary>
        /// Every failure-like name, including Unknown, Undefined and None, is Error (0). So an
        /// unset or default value cannot be told apart from a real failure.
        /// </summary>
        Failure = Error,
        Failed = Error,
        FAILED = Error,
        Fail = Error,
        NOK = Error,
        NotOk = Error,
        RESPONSE_FAILED = Error,
        UnknownError = Error,
        ErrorInternal = Error,
        InternalError = Error,
        DatabaseError = Error,
        XException = Error,
        Unknown = Error,
        Undefined = Error,
        None = Error,
        /// <summary>
        /// Busy (6) and InProgress (4) are distinct. Pending is Busy while Running is InProgress,
        /// so a check for one does not match the other.
        /// </summary>
        StatusBusy = Busy,
        StillBusy = Busy,
        ActionInProgress = Busy,
        RequestAlreadyInProgress = Busy,
        Pending = Busy,
        Running = InProgress,
        Working = InProgress,
        RESPONSE_DELAYED = InProgress,
        Starting = Initializing,
        NotYetStarted = Initializing,
        /// <summary>
        /// Idle and Ready equal Finished (3), so a completion check also matches them.
        /// </summary>
        Completed = Finished,
        Idle = Finished,
        Ready = Finished,
        Canceled = Cancelled,
        RunningCancel = Cancelling,
        UserCancelRequest = Cancelling,
        TimeOut = RequestTimeout,
        Timeout = RequestTimeout,
        ConnectionFailed = ConnectionError,
        PipeConnectionError = ConnectionError,
        InvalidArg = Invalid,
        InvalidInput = Invalid,
        InvalidPipeName = Invalid,
        InvalidRange = Invalid,
        LicenseRequired = Denied,
        AccessViolation = Denied,
        /// <summary>
        /// Disposed and Shutdown both read as Disconnected (9).
        /// </summary>
        Disposed = Disconnected,
        Shutdown = Disconnected,
        DuplicateObject = Conflict
    }
}
