/*
 * Reports true to only the first caller of DidNotRun, atomically across threads.
 */
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue
{
    public class RunOnceInterlock
    {
        private int _alreadyStarted;

        public bool DidNotRun => 0 == Interlocked.CompareExchange(ref _alreadyStarted, 1, 0);
    }
}
