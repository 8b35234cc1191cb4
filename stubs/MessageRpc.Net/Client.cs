// Replaces MessageRpc.Net's client end: connects to a service over a named pipe, sends calls, waits for their answers and hands on the service's events.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MessageRpc.Net
{
    public abstract class Client : IMessenger, IDisposable
    {
        private readonly string _pipeName;
        private readonly object _sync = new object();
        private readonly ConcurrentDictionary<long, TaskCompletionSource<JObject>> _pending = new ConcurrentDictionary<long, TaskCompletionSource<JObject>>();
        private readonly List<(string Service, string Event, object Sender, Delegate Handler)> _subscriptions = new List<(string, string, object, Delegate)>();
        private NamedPipeClientStream _pipe;
        private StreamWriter _writer;
        private long _lastId;
        private Task _events = Task.CompletedTask;

        protected Client(string pipeName)
        {
            _pipeName = pipeName;
        }

        protected event EventHandler OnConnected;

        protected event EventHandler OnDisconnect;

        /// <summary>Raised when the service end closes the connection or it breaks, not when this end disposes it.</summary>
        protected event EventHandler OnUnexpectedDisconnect;

        protected bool IsConnected()
        {
            lock (_sync)
            {
                return _pipe != null;
            }
        }

        /// <summary>Throws TimeoutException when no service answers on the pipe within timeout milliseconds.</summary>
        protected void Connect(int timeout)
        {
            NamedPipeClientStream pipe;
            lock (_sync)
            {
                if (_pipe != null)
                {
                    return;
                }

                pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    pipe.Connect(timeout);
                }
                catch
                {
                    pipe.Dispose();
                    throw;
                }

                _pipe = pipe;
                _writer = new StreamWriter(pipe);
            }

            Task.Factory.StartNew(() => ReadLoop(pipe), TaskCreationOptions.LongRunning);
            OnConnected?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            NamedPipeClientStream pipe;
            lock (_sync)
            {
                pipe = _pipe;
            }

            Close(pipe, false);
        }

        object IMessenger.Invoke(string service, string member, object[] args, Type resultType, int timeoutMilliseconds)
        {
            var id = Interlocked.Increment(ref _lastId);
            var answer = new TaskCompletionSource<JObject>();
            _pending[id] = answer;
            lock (_sync)
            {
                if (_pipe == null)
                {
                    _pending.TryRemove(id, out _);
                    throw new InvalidOperationException("Not connected to the service.");
                }

                Wire.Write(_writer, new JObject
                {
                    ["id"] = id,
                    ["service"] = service,
                    ["member"] = member,
                    ["args"] = new JArray(args.Select(Wire.ToToken))
                });
            }

            if (Task.WaitAny(new Task[] { answer.Task }, timeoutMilliseconds) < 0)
            {
                _pending.TryRemove(id, out _);
                throw new TimeoutException($"{service}.{member} got no answer within {timeoutMilliseconds} ms.");
            }

            var message = answer.Task.GetAwaiter().GetResult();
            if (message["error"] is JValue error && error.Type != JTokenType.Null)
            {
                throw new RemoteException((string)error);
            }

            return resultType == null ? null : message["result"].ToObject(resultType, Wire.Serializer);
        }

        void IMessenger.Subscribe(string service, string eventName, object sender, Delegate handler)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add((service, eventName, sender, handler));
            }
        }

        void IMessenger.Unsubscribe(string service, string eventName, Delegate handler)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindLastIndex(s => s.Service == service && s.Event == eventName && Equals(s.Handler, handler));
                if (index >= 0)
                {
                    _subscriptions.RemoveAt(index);
                }
            }
        }

        private void ReadLoop(NamedPipeClientStream pipe)
        {
            var unexpected = true;
            try
            {
                var reader = new StreamReader(pipe);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var message = Wire.Parse(line);
                    if (message["event"] != null)
                    {
                        Raise(message);
                    }
                    else if (_pending.TryRemove((long)message["id"], out var answer))
                    {
                        answer.TrySetResult(message);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                unexpected = IsConnected();
            }

            Close(pipe, unexpected);
        }

        /// <summary>Events are handed on one after another, in the order they came, off the reading thread.</summary>
        private void Raise(JObject message)
        {
            var service = (string)message["service"];
            var name = (string)message["event"];
            var argument = message["args"];
            (string Service, string Event, object Sender, Delegate Handler)[] targets;
            lock (_subscriptions)
            {
                targets = _subscriptions.Where(s => s.Service == service && s.Event == name).ToArray();
            }

            _events = _events.ContinueWith(_ =>
            {
                foreach (var target in targets)
                {
                    var argumentType = target.Handler.GetType().GetMethod("Invoke").GetParameters()[1].ParameterType;
                    var value = argumentType == typeof(EventArgs) ? EventArgs.Empty : argument.ToObject(argumentType, Wire.Serializer);
                    target.Handler.DynamicInvoke(target.Sender, value);
                }
            }, TaskScheduler.Default);
        }

        private void Close(NamedPipeClientStream pipe, bool unexpected)
        {
            lock (_sync)
            {
                if (pipe == null || _pipe != pipe)
                {
                    return;
                }

                _pipe = null;
                _writer = null;
            }

            pipe.Dispose();
            foreach (var id in _pending.Keys.ToArray())
            {
                if (_pending.TryRemove(id, out var answer))
                {
                    answer.TrySetException(new IOException("The connection to the service was closed."));
                }
            }

            if (unexpected)
            {
                OnUnexpectedDisconnect?.Invoke(this, EventArgs.Empty);
            }

            OnDisconnect?.Invoke(this, EventArgs.Empty);
        }
    }
}
