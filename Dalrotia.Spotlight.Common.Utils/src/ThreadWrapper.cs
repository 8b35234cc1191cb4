/*
 * Blocks the calling thread for timeout through Thread.Sleep, behind IThread so it can be
 * substituted.
 */
using System;
using System.Threading;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    [ExportEx(typeof(IThread))]
    public class ThreadWrapper : IThread
    {
        public void Sleep(TimeSpan timeout)
        {
            Thread.Sleep(timeout);
        }
    }
}
