using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Core.ProcessMonitor;
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServiceCore
{
    // The process monitor over its kernel session: tracing runs while anyone listens, system and
    // orphan processes are filtered out, and a session that ends on its own is restarted a few times.
    public class ProcessMonitorTests
    {
        private readonly KernelSession _session = new KernelSession();
        private readonly ProcessMonitor _monitor;

        public ProcessMonitorTests()
        {
            _monitor = new ProcessMonitor(_session);
        }

        [Fact]
        public void Tracing_RunsFromTheFirstListener_UntilBothEventsHaveNone()
        {
            EventHandler<ProcessTraceData> created = (s, e) => { };
            EventHandler<ProcessTraceData> exited = (s, e) => { };

            _monitor.ProcessCreationEvent += created;
            _monitor.ProcessExitEvent += exited;
            Assert.Equal(1, _session.Starts);

            _monitor.ProcessCreationEvent -= created;
            Assert.Equal(0, _session.Stops);

            _monitor.ProcessExitEvent -= exited;
            Assert.Equal(1, _session.Stops);

            // A stop that the monitor asked for is not restarted.
            _session.End();
            Assert.Equal(1, _session.Starts);
        }

        [Fact]
        public void SystemProcesses_AndCreationsWithoutParent_AreNotReported()
        {
            var created = new List<object>();
            var exited = new List<object>();
            _monitor.ProcessCreationEvent += (s, e) => created.Add(e);
            _monitor.ProcessExitEvent += (s, e) => exited.Add(e);

            foreach (var process in new[] { (0, 8), (4, 8), (1200, 0), (1300, 1200) })
            {
                _session.Start(process.Item1, process.Item2);
                _session.Stop(process.Item1, process.Item2);
            }

            Assert.Single(created);
            Assert.Equal(2, exited.Count);
        }

        [Fact]
        public void SessionEndingOnItsOwn_IsRestartedThreeTimes()
        {
            _monitor.ProcessCreationEvent += (s, e) => { };

            for (var i = 0; i < 5; i++)
            {
                _session.End();
            }

            Assert.Equal(4, _session.Starts);
        }

        [Fact]
        public void LastListener_LeavesBeforeTheKernelSessionExists_WithoutAnError()
        {
            // The session is created on a pool thread; here it has not run yet.
            var monitor = new ProcessMonitor(new KernelSessionWrapper(new Mock<ITaskRunner>().Object));
            EventHandler<ProcessTraceData> created = (s, e) => { };
            monitor.ProcessCreationEvent += created;

            monitor.ProcessCreationEvent -= created;
        }

        private sealed class KernelSession : IKernelSessionWrapper
        {
            public event Action<ProcessTraceDataWrapper> ProcessStarted;
            public event Action<ProcessTraceDataWrapper> ProcessStopped;
            public event Action SessionStopped;

            public int Starts { get; private set; }

            public int Stops { get; private set; }

            void IKernelSessionWrapper.Start() => Starts++;

            void IKernelSessionWrapper.Stop() => Stops++;

            public void Start(int processId, int parentId) => ProcessStarted?.Invoke(new ProcessTraceDataWrapper(processId, parentId));

            public void Stop(int processId, int parentId) => ProcessStopped?.Invoke(new ProcessTraceDataWrapper(processId, parentId));

            public void End() => SessionStopped?.Invoke();
        }
    }
}
