/*
 * Negative process exit codes the worker uses to report distinct kinds of failure.
 */
namespace Dalrotia.Spotlight.Service.Worker
{
    internal enum ExitCode
    {
        UnhandledException = -1,
        InvalidSignature = -2,
        InvalidArgs = -3,
        UnknownTask = -4,
        TaskExecutionError = -5,
        DllHijackPreventionFailed = -43
    }
}
