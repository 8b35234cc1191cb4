// Replaces Dalrotia.Acp.Endpoints.NamedPipe.Monitor.NamedPipeAvailabilityMonitorFactory of the maker's Dalrotia.Acp library: notices a pipe client that has gone.
using System;
using System.Threading;

namespace Dalrotia.Acp.Endpoints.NamedPipe.Monitor
{
    /// <summary>
    /// Creates monitors that check once a second whether the channel's client is still connected and call the
    /// given action once when it is not (a blocked read does not always notice a client that vanished).
    /// </summary>
    public class NamedPipeAvailabilityMonitorFactory
    {
        public static readonly TimeSpan DefaultInterval = TimeSpan.FromSeconds(1);

        public IDisposable Create(DuplexNamedPipeChannel channel, Action onUnavailable)
        {
            return new Monitor(() => channel.IsConnected, onUnavailable, DefaultInterval);
        }

        private sealed class Monitor : IDisposable
        {
            private readonly Func<bool> _isConnected;
            private readonly Action _onUnavailable;
            private readonly Timer _timer;
            private int _reported;

            public Monitor(Func<bool> isConnected, Action onUnavailable, TimeSpan interval)
            {
                _isConnected = isConnected;
                _onUnavailable = onUnavailable;
                _timer = new Timer(Check, null, interval, interval);
            }

            public void Dispose() => _timer.Dispose();

            private void Check(object state)
            {
                bool connected;
                try
                {
                    connected = _isConnected();
                }
                catch (ObjectDisposedException)
                {
                    connected = false;
                }

                if (!connected && Interlocked.Exchange(ref _reported, 1) == 0)
                {
                    _timer.Dispose();
                    _onUnavailable?.Invoke();
                }
            }
        }
    }
}
