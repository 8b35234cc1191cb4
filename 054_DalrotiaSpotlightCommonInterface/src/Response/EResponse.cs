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
        Conflict = 14
    }
}
