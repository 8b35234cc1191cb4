/*
 * Stdcall signature for a native session-load entry point taking a UTF-16 app id and an int
 * session id.
 */
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi
{
    public static class ApiSession
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool SessionV1Load([MarshalAs(UnmanagedType.LPWStr)] string appId, int sessionId);
    }
}
