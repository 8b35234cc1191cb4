/*
 * Registers callBack on the thread pool for waitObject with no state, no timeout (-1) and
 * executeOnlyOnce false, so every signal invokes it.
 */
using System.Threading;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    [ExportEx(typeof(IThreadPool))]
    public class ThreadPoolWrapper : IThreadPool
    {
        public RegisteredWaitHandle RegisterWaitForSingleObject(WaitHandle waitObject, WaitOrTimerCallback callBack)
        {
            return ThreadPool.RegisterWaitForSingleObject(waitObject, callBack, null, -1, false);
        }
    }
}
