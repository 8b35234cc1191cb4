using System;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Timer;

namespace Spotlight.Tests.ServiceCore
{
    internal sealed class FakeClock : IClock
    {
        public DateTime UtcNow { get; set; }

        public DateTime Now => UtcNow.ToLocalTime();

        public DateTimeOffset OffsetUtcNow => UtcNow;
    }

    internal sealed class FakeTimer : ISleepResistantTimer
    {
        public event EventHandler Elapsed;

        public TimeSpan Interval { get; private set; }

        public void Start(TimeSpan interval) => Interval = interval;

        public void Start() { }

        public void Stop() { }

        public void Elapse() => Elapsed?.Invoke(this, EventArgs.Empty);
    }
}
