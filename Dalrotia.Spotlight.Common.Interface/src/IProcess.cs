/*
 * Abstraction over an operating system process whose members follow System.Diagnostics.Process, so
 * code can start, watch, read output from, wait on and kill processes through an interface that
 * can be replaced. It adds IsInCurrentSession, IsVisible and IsSuspended queries and is
 * IDisposable, so owners must dispose it. Threads and MainModule are exposed through the small
 * IProcessThread and IProcessModule interfaces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IProcess : IDisposable
    {
        event DataReceivedEventHandler OutputDataReceived;
        event EventHandler Exited;
        
        StreamWriter StandardInput { get; }
        ProcessStartInfo StartInfo { get; }
        DateTime StartTime { get; }
        string MainModuleFileName { get; }
        IntPtr MainWindowHandle { get; }
        bool HasExited { get; }

        IProcessModule MainModule { get; }

        int Id { get; }
        string ProcessName { get; }
        int SessionId { get; }
        int ExitCode { get; }
        bool EnableRaisingEvents { get; set; }

        IReadOnlyCollection<IProcessThread> Threads { get; }

        bool Start();

        void BeginOutputReadLine();

        void CancelOutputRead();

        void WaitForExit();

        bool WaitForExit(TimeSpan timeout);

        void Kill();

        bool IsInCurrentSession { get; }

        bool IsVisible { get; }
        
        bool IsSuspended { get; }
    }
}
