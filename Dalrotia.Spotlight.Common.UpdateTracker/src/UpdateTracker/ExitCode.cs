/*
 * Process exit codes: zero means success, and each failure kind has its own negative value.
 */
namespace Dalrotia.Spotlight.Common.UpdateTracker
{
    public enum ExitCode
    {
        Success = 0,
        UnhandledException = -1,
        AssemblyVerificationFailed = -2,
        InvalidInputArguments = -3,
        ProcessNotFound = -4
    }
}
