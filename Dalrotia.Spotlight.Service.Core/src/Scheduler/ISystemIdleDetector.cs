/*
 * Declares a disposable idle detector with Start, Stop and an Idle event.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface ISystemIdleDetector : IDisposable
    {
        event EventHandler<EventArgs> Idle;

        void Start();

        void Stop();
    }
}
