// The endpoint protection SDK's side of the MessageRpc.Net channel in the tests: serves the registered service objects on a named pipe in the stub's wire format, answers calls and sends their events to every client.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MessageRpc.Net;
using Newtonsoft.Json.Linq;

namespace Spotlight.Tests.EndpointProtection
{
    public sealed class Server : IDisposable
    {
        private readonly string _pipeName;
        private readonly Dictionary<string, (Type Contract, object Implementation)> _services = new Dictionary<string, (Type, object)>();
        private readonly List<StreamWriter> _clients = new List<StreamWriter>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private NamedPipeServerStream _listening;

        public Server(string pipeName)
        {
            _pipeName = pipeName;
        }

        /// <summary>Serves implementation under the name of TService; its events go to every connected client.</summary>
        public void Register<TService>(TService implementation)
        {
            var contract = typeof(TService);
            _services[contract.Name] = (contract, implementation);
            foreach (var eventInfo in contract.GetEvents())
            {
                var handlerType = eventInfo.EventHandlerType;
                var handler = handlerType == typeof(EventHandler)
                    ? new EventHandler((sender, args) => Broadcast(contract.Name, eventInfo.Name, null))
                    : (Delegate)GetType().GetMethod(nameof(Forward), BindingFlags.NonPublic | BindingFlags.Instance)
                        .MakeGenericMethod(handlerType.GetGenericArguments()[0])
                        .Invoke(this, new object[] { contract.Name, eventInfo.Name });
                eventInfo.AddEventHandler(implementation, handler);
            }
        }

        public void Start()
        {
            Task.Factory.StartNew(AcceptLoop, TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            _stop.Cancel();
            lock (_clients)
            {
                _listening?.Dispose();
                foreach (var client in _clients)
                {
                    client.BaseStream.Dispose();
                }

                _clients.Clear();
            }
        }

        private EventHandler<T> Forward<T>(string service, string eventName)
        {
            return (sender, args) => Broadcast(service, eventName, args);
        }

        private void AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                lock (_clients)
                {
                    if (_stop.IsCancellationRequested)
                    {
                        pipe.Dispose();
                        return;
                    }

                    _listening = pipe;
                }

                try
                {
                    pipe.WaitForConnectionAsync(_stop.Token).Wait();
                }
                catch (Exception)
                {
                    pipe.Dispose();
                    continue;
                }

                var writer = new StreamWriter(pipe);
                lock (_clients)
                {
                    _clients.Add(writer);
                }

                Task.Factory.StartNew(() => Serve(pipe, writer), TaskCreationOptions.LongRunning);
            }
        }

        private void Serve(NamedPipeServerStream pipe, StreamWriter writer)
        {
            try
            {
                var reader = new StreamReader(pipe);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var request = Wire.Parse(line);
                    Task.Run(() => Answer(request, writer));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }

            lock (_clients)
            {
                _clients.Remove(writer);
            }

            pipe.Dispose();
        }

        private void Answer(JObject request, StreamWriter writer)
        {
            var answer = new JObject { ["id"] = request["id"] };
            try
            {
                answer["result"] = Wire.ToToken(Dispatch((string)request["service"], (string)request["member"], (JArray)request["args"]));
            }
            catch (Exception e)
            {
                answer["error"] = (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
            }

            try
            {
                Wire.Write(writer, answer);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        private object Dispatch(string service, string member, JArray args)
        {
            if (!_services.TryGetValue(service, out var target))
            {
                throw new InvalidOperationException($"Unknown service {service}.");
            }

            foreach (var method in target.Contract.GetMethods().Where(m => m.Name == member && m.GetParameters().Length == args.Count))
            {
                object[] values;
                try
                {
                    values = method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType, Wire.Serializer)).ToArray();
                }
                catch (Exception)
                {
                    continue;
                }

                var result = method.Invoke(target.Implementation, values);
                if (result is Task task)
                {
                    task.GetAwaiter().GetResult();
                    return method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
                }

                return result;
            }

            throw new InvalidOperationException($"Unknown member {service}.{member}.");
        }

        private void Broadcast(string service, string eventName, object argument)
        {
            var message = new JObject { ["service"] = service, ["event"] = eventName, ["args"] = Wire.ToToken(argument) };
            StreamWriter[] clients;
            lock (_clients)
            {
                clients = _clients.ToArray();
            }

            foreach (var client in clients)
            {
                try
                {
                    Wire.Write(client, message);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }
        }
    }
}
