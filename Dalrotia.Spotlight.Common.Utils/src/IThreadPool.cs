using System.Threading;

namespace Dalrotia.Spotlight.Common.Utils
{
    public interface IThreadPool
    {
        RegisteredWaitHandle RegisterWaitForSingleObject(WaitHandle waitObject, WaitOrTimerCallback callBack);
    }
}
