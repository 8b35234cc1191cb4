using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Common.Crypto;
using Dalrotia.Common.JWT;
using Dalrotia.Common.Utils;
using Dalrotia.Common.ZipArchive;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.JSInterpreter;
using Dalrotia.Oxygen.MtsClient;
using Dalrotia.Oxygen.MtsClient.Model;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Spoc;
using Dalrotia.Oxygen.StatReporter;
using DryIoc;
using DryIoc.MefAttributedModel;
using Spotlight.Tests.Oxygen;

namespace Spotlight.Tests.Ncp
{
    /// <summary>
    /// The messaging engine composed as the service composes it (exports of the Oxygen assemblies,
    /// NativeBridge as singleton), with the service plug-in, the message targeting service and the
    /// network replaced by the test.
    /// </summary>
    internal sealed class NcpEngine : IDisposable
    {
        public readonly FakeServer Server = new FakeServer();
        public readonly IOxygenConfiguration Config = FakeServer.Configuration();
        public readonly MtsServer Mts = new MtsServer();
        public readonly ProductHost Product;
        private readonly IContainer _container;

        public NcpEngine()
        {
            Config.EndpointId = "endpoint-1";
            Config.NcpDomain = new Uri("https://ncp.test/");
            Product = new ProductHost(this);

            _container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            _container.RegisterInstance(_container);
            _container.Register<INativeBridge, NativeBridge>(Reuse.Singleton);
            foreach (var part in new[] { typeof(OxygenConfiguration), typeof(NcpService), typeof(StatReporter), typeof(MtsClient),
                         typeof(SpocClient), typeof(ScriptContextFactory), typeof(CryptoFactory), typeof(JsonWebTokenHandler),
                         typeof(ZipArchiveHandler), typeof(Base64Converter) })
            {
                _container.RegisterExports(part.Assembly);
            }

            _container.RegisterInstance(Config);
            _container.RegisterInstance<IOxygenHttpMessageHandlerFactory>(Server);
            _container.RegisterInstance<IMtsClient>(Mts);
            _container.RegisterInstance<INcpProductCallback>(Product);
            _container.RegisterInstance<IJsonWebTokenHandler>(new UnsignedPackageTokens(_container.Resolve<IJsonWebTokenHandler>()));
        }

        public INcpService Ncp => _container.Resolve<INcpService>();

        public T Resolve<T>() => _container.Resolve<T>();

        public void Dispose() => _container.Dispose();
    }

    /// <summary>
    /// Plays the service plug-in (Service.Plugin.Ncp): hands the commands it forwards back to the
    /// engine, and keeps and acknowledges the others.
    /// </summary>
    internal sealed class ProductHost : INcpProductCallback
    {
        private static readonly Guid[] Forwarded =
        {
            DownloadMessage.MessageId, NcpServerCallMessage.MessageId, SaveMessage.MessageId, StatReporterMessage.MessageId,
            UpdateLocalStateMessage.MessageId, ExecuteTaskMessage.MessageId, ExecuteImmediatelyCommand.MessageId,
            GetMessageList.MessageId, GetMtsMessages.MessageId, ExecuteScriptMessage.MessageId, ApplyExperimentMessage.MessageId
        };

        private readonly NcpEngine _engine;
        private readonly BlockingCollection<MessageBase> _received = new BlockingCollection<MessageBase>();

        public ProductHost(NcpEngine engine) => _engine = engine;

        public List<MessageBase> Received => _received.ToList();

        public MessageBase<T> SendCommand<T>(MessageBase command)
        {
            if (Forwarded.Contains(command.Id))
            {
                return _engine.Ncp.SendCommand<T>(command);
            }

            _received.Add(command);
            object payload = command is ProductMessage ? new Product { Culture = new CultureInfo("en-US") } : null;
            return new MessageBase<T> { Result = true, Payload = payload is T value ? value : default };
        }

        public Task<MessageBase<T>> SendCommandAsync<T>(MessageBase command) => Task.Run(() => SendCommand<T>(command));

        /// <summary>The first command of the type that matches, waiting for it up to ten seconds.</summary>
        public T WaitFor<T>(Func<T, bool> match) where T : MessageBase
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline)
            {
                var found = Received.OfType<T>().FirstOrDefault(match);
                if (found != null)
                {
                    return found;
                }

                Thread.Sleep(50);
            }

            throw new TimeoutException($"No {typeof(T).Name} reached the product");
        }
    }

    /// <summary>Plays the message targeting service: answers each fetch with the queued messages.</summary>
    internal sealed class MtsServer : IMtsClient
    {
        public readonly List<Message> Messages = new List<Message>();
        public readonly List<(DateTimeOffset? Since, DateTimeOffset Answered)> Fetches = new List<(DateTimeOffset?, DateTimeOffset)>();

        public Task<MtsResponse> GetMessagesAsync(string entityId, DateTimeOffset? since)
        {
            var now = DateTimeOffset.UtcNow;
            Fetches.Add((since, now));
            return Task.FromResult(new MtsResponse
            {
                ResponseCode = MtsResponseCode.Success,
                TimeStamp = now,
                MessageList = new MessageList { Messages = Messages.ToList() }
            });
        }

        public Task UpdateStateAsync(string messageId, string entityId, string state, bool spocBump) => Task.CompletedTask;
    }

    /// <summary>
    /// Reads package tokens with the product's own handler but without its certificate check:
    /// test packages cannot carry the maker's signature.
    /// </summary>
    internal sealed class UnsignedPackageTokens : IJsonWebTokenHandler
    {
        private readonly IJsonWebTokenHandler _handler;

        public UnsignedPackageTokens(IJsonWebTokenHandler handler) => _handler = handler;

        public JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded) where TPayload : class =>
            _handler.Deserialize<TPayload>(jwtEncoded, ValidationPolicy.IgnoreSignature);

        public JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded, ValidationPolicy policy) where TPayload : class =>
            _handler.Deserialize<TPayload>(jwtEncoded, policy);
    }
}
