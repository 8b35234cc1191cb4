using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Development;
using Dalrotia.Spotlight.Common.Utils.NativeApi;
using Dalrotia.Spotlight.Common.Utils.Threading;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Xunit;

namespace Spotlight.Tests.Communication
{
    public interface IEchoHost
    {
        DefaultResponse<string> Echo(GetSettingArgs args);
    }

    public class EchoHostService : HostBaseService, IEchoHost
    {
        public EchoHostService(IHostCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type ClientServiceType => typeof(EchoClient);

        public DefaultResponse<string> Echo(GetSettingArgs args) => new DefaultResponse<string>(args.SettingsProviderKey + "/" + args.Name);
    }

    public class EchoClient : ClientBaseService
    {
        public EchoClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IEchoHost);

        public DefaultResponse<string> Echo(GetSettingArgs args) => SendCommand<DefaultResponse<string>>(args);

        public DefaultResponse<string> Shutdown() => SendCommand<DefaultResponse<string>>();
    }

    // The service's connection host and a client in one container, as the service and the main
    // window join them, on a named pipe of this machine: the client asks the connection service
    // for the echo service, which is started on its own pipe, then sends its request there.
    public class PipeRpcTests : IDisposable
    {
        private readonly IContainer _container;
        private readonly IConnectionServiceHost _host;

        public PipeRpcTests()
        {
            _container = new Container(rules => rules.WithMefRules()).WithMultipleSameContractNamesSupport();
            _container.RegisterInstance(_container);
            _container.RegisterExports(typeof(HostConnectionService).Assembly);
            // Common.Utils' exports that the pipe uses (its other types don't load under Mono).
            _container.RegisterExports(new[] { typeof(TaskRunner), typeof(AsyncEventLoop), typeof(ConditionAwaiter) });
            _container.Register<IHostCommunicationService, HostCommunicationService>(setup: Setup.With(trackDisposableTransient: true));
            _container.Register<IConnectionServiceHost, HostConnectionService>(Reuse.Singleton);
            _container.Register<IEchoHost, EchoHostService>(Reuse.Singleton);
            _container.Register<EchoClient>(Reuse.Singleton);
            // Windows-only ends: the pipe's host end with its ACL and drain (neither exists on
            // Unix) and the kernel32 calls.
            _container.Register<INamedPipeTextStreamFactory, LocalPipeFactory>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.Register<IKernelApiWrapper, LocalKernelApi>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.Register<IDebugOverrides, NoDebugOverrides>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.Replace);

            _host = _container.Resolve<IConnectionServiceHost>();
            Assert.Equal(EResponse.Success, _host.Start(_container.Resolve<ICommunicationConfiguration>().PipeName).Response);
        }

        public void Dispose()
        {
            _container.Resolve<IConnectionServiceClient>().Dispose();
            _host.Stop();
            _container.Dispose();
        }

        [Fact]
        public void Request_IsAnsweredByTheHostService_OnItsOwnPipe()
        {
            var client = _container.Resolve<EchoClient>();

            var answer = client.Echo(new GetSettingArgs { SettingsProviderKey = "General", Name = "Language" });
            Assert.Equal(EResponse.Ok, answer.Response);
            Assert.Equal("General/Language", answer.Data);

            // A second request reuses the connection made for the first.
            Assert.Equal("Vpn/Server", client.Echo(new GetSettingArgs { SettingsProviderKey = "Vpn", Name = "Server" }).Data);
            Assert.True(client.ClientCommunicationService.IsStreamConnected);
        }

        [Fact]
        public void MethodTheHostDoesNotHave_IsAnsweredAsUnknownError()
        {
            var client = _container.Resolve<EchoClient>();

            Assert.Equal(EResponse.UnknownError, client.Shutdown().Response);
            Assert.Equal("a/b", client.Echo(new GetSettingArgs { SettingsProviderKey = "a", Name = "b" }).Data);
        }

        [Fact]
        public void ClientWaitingAtConnect_GetsTheTokenInItsHandshake()
        {
            // The accept task runs at once on the calling thread, as a client already waiting
            // for the pipe lets it.
            var runner = new Mock<ITaskRunner>();
            runner.Setup(r => r.RunOnThreadPoolThread(It.IsAny<Func<Task>>())).Returns((Func<Task> run) => run());
            var factory = new WaitingClientFactory();
            var host = new HostCommunicationService(factory, _container.Resolve<IAsyncEventLoop>(), runner.Object);

            // First Connect, then Connect after Disconnect.
            foreach (var _ in new[] { 1, 2 })
            {
                Assert.Equal(EResponse.Success, host.Start(new HostCommunicationStartArgs { PipeName = "waiting" }).Response);
                var handshake = factory.Written.Last().Split(new[] { '#' }, 3)[2].CreateResponse<DefaultResponse>();
                Assert.False(string.IsNullOrEmpty(handshake.Token));
                Assert.True(host.Stop());
            }
        }

        private sealed class WaitingClientFactory : INamedPipeTextStreamFactory
        {
            public List<string> Written { get; } = new List<string>();

            public INamedPipeClientTextStream CreateClient(string pipeName) => throw new NotSupportedException();

            public INamedPipeHostTextStream CreateHost(string pipeName) => new WaitingClientStream(pipeName, Written);
        }

        private sealed class WaitingClientStream : INamedPipeHostTextStream
        {
            private readonly List<string> _written;

            public WaitingClientStream(string pipeName, List<string> written)
            {
                PipeName = pipeName;
                _written = written;
            }

            public string PipeName { get; }
            public bool IsConnected { get; private set; } = true;
            public uint CallerProcessId => 0;
            public uint CallerSessionId => 0;
            public Task WaitForConnectionAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task<string> ReadLineAsync(CancellationToken cancellationToken) => Task.Delay(Timeout.Infinite, cancellationToken).ContinueWith(_ => (string)null);

            public Task WriteLineAsync(string message, CancellationToken cancellationToken)
            {
                _written.Add(message);
                return Task.CompletedTask;
            }

            public void WaitForPipeDrain()
            {
            }

            public void Disconnect() => IsConnected = false;
            public bool IsSignatureValid() => true;
            public bool TryCaptureCaller() => true;

            public void Dispose()
            {
            }
        }

        private sealed class LocalPipeFactory : INamedPipeTextStreamFactory
        {
            private static readonly Type ClientStreamType =
                typeof(INamedPipeTextStreamFactory).Assembly.GetType("Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes.NamedPipeClientTextStream", true);

            public INamedPipeClientTextStream CreateClient(string pipeName) =>
                (INamedPipeClientTextStream)Activator.CreateInstance(ClientStreamType, pipeName);

            public INamedPipeHostTextStream CreateHost(string pipeName) => new LocalHostStream(pipeName);
        }

        private sealed class LocalHostStream : INamedPipeHostTextStream
        {
            private readonly NamedPipeServerStream _stream;
            private readonly StreamReader _reader;

            public LocalHostStream(string pipeName)
            {
                PipeName = pipeName;
                _stream = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                _reader = new StreamReader(_stream, Encoding.UTF8);
            }

            public string PipeName { get; }
            public bool IsConnected => _stream.IsConnected;
            public uint CallerProcessId { get; private set; }
            public uint CallerSessionId { get; private set; }

            public async Task WaitForConnectionAsync(CancellationToken cancellationToken)
            {
                // Mono's accept does not end on cancellation; closing the pipe ends it.
                using (cancellationToken.Register(_stream.Dispose))
                {
                    await _stream.WaitForConnectionAsync(cancellationToken);
                }
            }

            public Task<string> ReadLineAsync(CancellationToken cancellationToken) => _reader.ReadLineAsync().WithCancellation(cancellationToken);

            public async Task WriteLineAsync(string message, CancellationToken cancellationToken)
            {
                var bytes = Encoding.UTF8.GetBytes(message + Environment.NewLine);
                await _stream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
                await _stream.FlushAsync(cancellationToken);
            }

            public void WaitForPipeDrain()
            {
            }

            public void Disconnect() => _stream.Disconnect();

            public bool IsSignatureValid() => true;

            public bool TryCaptureCaller()
            {
                CallerProcessId = (uint)Process.GetCurrentProcess().Id;
                return true;
            }

            public void Dispose() => _stream.Dispose();
        }

        private sealed class LocalKernelApi : IKernelApiWrapper
        {
            public bool WaitNamedPipe(string lpNamedPipeName, uint nTimeOut) => true;
            public bool GetNamedPipeClientProcessId(IntPtr pipe, out uint clientProcessId) => throw new NotSupportedException();
            public bool GetNamedPipeClientSessionId(IntPtr pipe, out uint clientSessionId) => throw new NotSupportedException();
            public IntPtr LoadLibrary(string dllToLoad) => throw new NotSupportedException();
            public IntPtr GetProcAddress(IntPtr hModule, string procedureName) => throw new NotSupportedException();
            public IntPtr AddDllDirectory(string pathtoDirectory) => throw new NotSupportedException();
            public bool SetDefaultDllDirectories(LoadLibraryFlags flags) => throw new NotSupportedException();
            public bool FreeLibrary(IntPtr hModule) => throw new NotSupportedException();
        }

        private sealed class NoDebugOverrides : IDebugOverrides
        {
            public Maybe<T> Get<T>(string key) => Maybe.None;
        }
    }
}
