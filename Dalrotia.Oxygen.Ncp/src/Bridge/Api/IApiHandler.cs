/*
 * CanProcess reports whether a handler accepts an ApiInput, and Process turns that input into an
 * ApiOutput; Status lists the result codes.
 */
namespace Dalrotia.Oxygen.Ncp.Bridge.Api
{
    public interface IApiHandler
    {

        bool CanProcess(ApiInput input);

        ApiOutput Process(ApiInput input);

    }


    /// <summary>
    /// Codes are grouped by range: 0 is success, 1 to 16 are message and display conditions, 100 to
    /// 106 are request and task errors, and 200 to 201 are logging errors.
    /// </summary>
    public enum Status
    {
        Success = 0,

        NullOrEmptyId = 1,

        IdDoesNotExist = 2,

        L3CertificationRules = 4,

        MessageEnabledStateFalse = 4,

        NoActiveUserSession = 5,

        MaxExecuteTimeExceeded = 5,

        PIFSameCategory = 7,

        InvalidVibration = 8,

        InvalidPosition = 9,

        InvalidWidthHeight = 10,

        StockSameCategory = 11,

        StockDifferentCategory = 12,

        PIFDifferentCategory = 13,

        SilentMode = 14,

        GamerLayout = 15,

        NCPAlertDisplaying = 16,

        ApiNull = 100,

        UnsupportedApi = 101,

        EmptyInputArgs = 102,

        InputArgsInBadFormat = 103,

        TaskCanceled = 104,

        TaskFaulted = 105,

        UnhandledException = 106,

        UnsupportedLogMode = 200,

        EmptyLogMessage = 201,

        NotImplemented = 999,

        /// <summary>
        ///     Special category 1000 for multiple failures
        /// </summary>
        Failure = 1000,

        /// <summary>
        /// FailAlertError is another name for Failure, so the two compare equal.
        /// </summary>
        FailAlertError = Failure
    }
}
