/*
 * Process exit codes: two positive values and four negative ones.
 */
namespace Dalrotia.Spotlight.UI.Application.Base
{
    public enum ExitCode
    {
        TimerElapsed = 3,
        AnotherInstanceRunning = 2,

        UnhandledException = -1,
        UnknownAssemblyLoaded = -42,
        DllHijackPreventionFailed = -43,
        ServiceConnectionFailed = -44,
    }
}
