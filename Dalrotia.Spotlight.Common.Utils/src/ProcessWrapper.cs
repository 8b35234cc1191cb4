/*
 * Adapts a System.Diagnostics.Process to IProcess by passing most members straight through. It
 * adds window-visibility, thread-suspension, session and image-path queries, partly through
 * P/Invoke. OutputDataReceived and Exited are raised again from private delegates, and the
 * underlying Process event is hooked only while at least one subscriber exists. Handlers receive
 * the wrapped Process as the sender, not this wrapper. Dispose disposes the wrapped Process, so
 * the wrapper owns it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;
using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Common.Utils
{
    public sealed class ProcessWrapper : IProcess
    {
        private readonly Process _process;
        /// <summary>
        /// Combined delegate of all outside subscribers; the private handlers call it.
        /// </summary>
        private DataReceivedEventHandler _dataReceivedEvent;
        private EventHandler _exitedEvent;
        /// <summary>
        /// Subscriber counts. The first add hooks the Process event and the last remove unhooks it.
        /// </summary>
        private int _dataReceivedSubscribersCount;
        private int _exitedSubscribersCount;

        /// <summary>
        /// lpdwSize goes in as the buffer capacity in characters; on success it comes back as the
        /// number of characters written.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool QueryFullProcessImageName(
            [In] SafeProcessHandle hProcess,
            [In] uint dwFlags,
            [Out] StringBuilder lpExeName,
            [In, Out] ref uint lpdwSize);

        [DllImport("user32.dll")]
        static extern bool IsWindowVisible(IntPtr hWnd);

        public ProcessWrapper(Process process)
        {
            Guard.NotNull(process, nameof(process));

            _process = process;
        }

        public event DataReceivedEventHandler OutputDataReceived
        {
            add
            {
                _dataReceivedEvent += value;

                // Interlocked.Increment returns the new count, so only the change from 0 to 1
                // subscribes to the Process.
                if (Interlocked.Increment(ref _dataReceivedSubscribersCount) == 1)
                {
                    _process.OutputDataReceived += ProcessOutputDataReceived;
                }
            }

            remove
            {
                _dataReceivedEvent -= value;

                // Only the change from 1 to 0 detaches the forwarding handler.
                if (Interlocked.Decrement(ref _dataReceivedSubscribersCount) == 0)
                {
                    _process.OutputDataReceived -= ProcessOutputDataReceived;
                }
            }
        }

        public event EventHandler Exited
        {
            add
            {
                _exitedEvent += value;

                if (Interlocked.Increment(ref _exitedSubscribersCount) == 1)
                {
                    _process.Exited += ProcessExited;
                }
            }

            remove
            {
                _exitedEvent -= value;

                if (Interlocked.Decrement(ref _exitedSubscribersCount) == 0)
                {
                    _process.Exited -= ProcessExited;
                }
            }
        }

        public ProcessStartInfo StartInfo => _process.StartInfo;

        public DateTime StartTime => _process.StartTime;

        /// <summary>
        /// Reads the path through QueryFullProcessImageName instead of MainModule. An empty string
        /// means the query failed.
        /// </summary>
        public string MainModuleFileName => GetProcessImagePath();

        public IntPtr MainWindowHandle => _process.MainWindowHandle;

        public StreamWriter StandardInput => _process.StandardInput;

        public bool HasExited => _process.HasExited;

        /// <summary>
        /// Builds a new wrapper on every access. It throws if MainModule is null.
        /// </summary>
        public IProcessModule MainModule => new ProcessModuleWrapper(_process.MainModule);

        public int Id => _process.Id;

        public string ProcessName => _process.ProcessName;

        public int SessionId => _process.SessionId;

        public int ExitCode => _process.ExitCode;

        public bool EnableRaisingEvents
        {
            get => _process.EnableRaisingEvents;
            set => _process.EnableRaisingEvents = value;
        }

        /// <summary>
        /// A zero handle means the process has no main window. The handle is checked first so
        /// IsWindowVisible is never called with zero.
        /// </summary>
        public bool IsVisible => _process.MainWindowHandle != IntPtr.Zero && IsWindowVisible(_process.MainWindowHandle);

        /// <summary>
        /// True if any thread is currently waiting with the Suspended reason. Threads is a
        /// snapshot, so the answer can be out of date right away.
        /// </summary>
        public bool IsSuspended => _process.Threads.Cast<ProcessThread>().Any(thread => IsThreadSuspended(thread));

        /// <summary>
        /// Returns a new array of wrappers on each call, so later calls do not see changes in
        /// earlier results.
        /// </summary>
        public IReadOnlyCollection<IProcessThread> Threads
            => _process.Threads.OfType<ProcessThread>().Select(t => new ProcessThreadWrapper(t)).ToArray();

        /// <summary>
        /// Compares against the session of the current process, which is read once and cached.
        /// </summary>
        public bool IsInCurrentSession => _process.SessionId == CurrentSession;

        public bool Start()
        {
            return _process.Start();
        }

        public void BeginOutputReadLine()
        {
            _process.BeginOutputReadLine();
        }

        public void CancelOutputRead()
        {
            _process.CancelOutputRead();
        }

        public void WaitForExit()
        {
            _process.WaitForExit();
        }

        /// <summary>
        /// The timeout is cast to whole milliseconds; -1 ms waits forever.
        /// </summary>
        public bool WaitForExit(TimeSpan timeout)
        {
            return _process.WaitForExit((int)timeout.TotalMilliseconds);
        }

        public void Kill()
        {
            _process.Kill();
        }

        public void Dispose()
        {
            _process.Dispose();
        }

        private void ProcessExited(object sender, EventArgs arguments)
        {
            _exitedEvent?.Invoke(sender, arguments);
        }

        private void ProcessOutputDataReceived(object sender, DataReceivedEventArgs arguments)
        {
            _dataReceivedEvent?.Invoke(sender, arguments);
        }

        private string GetProcessImagePath()
        {
            // The buffer holds 1024 characters; a longer path makes the call fail, and the result
            // is then empty. dwFlags 0 asks for the Win32 path format.
            uint capacity = 1024;
            var   builder = new StringBuilder((int)capacity);

            return QueryFullProcessImageName(_process.SafeHandle, 0, builder, ref capacity)
                ? builder.ToString()
                : string.Empty;
        }

        /// <summary>
        /// Evaluated once, the first time the static members of this class are initialized.
        /// </summary>
        private static int CurrentSession { get; } = Process.GetCurrentProcess().SessionId;

        private static bool IsThreadSuspended(ProcessThread thread)
        {
            // A thread counts as suspended only when it is in the Wait state and its wait reason
            // is Suspended.
            return thread.ThreadState == System.Diagnostics.ThreadState.Wait && thread.WaitReason == ThreadWaitReason.Suspended;
        }
    }
}
