using System;
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Common.Utils.Worker
{
    public interface IWorkerProcess : IDisposable
    {
        event EventHandler Exited;
        event DataReceivedEventHandler OutputDataReceived;

        ProcessStartResult Start();
        ProcessStartResult StartAndWaitForExit();
        void WriteToStandardInput(string msg);
        void Terminate();
    }
}
