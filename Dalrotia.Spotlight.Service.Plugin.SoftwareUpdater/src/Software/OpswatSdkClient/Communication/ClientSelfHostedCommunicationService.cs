/*
 * Sends pipe RPC commands through the shared client communication base class, but first checks
 * whether the connection service reports a live connection. The constructor wraps the typed lazy
 * connection service in the base's IConnectionServiceClient lazy, so that service is still
 * resolved only on first use. The class is registered as transient, so each resolution gets its
 * own instance.
 */
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Development;
using Dalrotia.Spotlight.Common.Utils.Threading;
using DryIoc;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication
{
    [ExportEx(typeof(IClientSelfHostedCommunicationService))]
    [TransientReuse]
    internal class ClientSelfHostedCommunicationService : ClientCommunicationService, IClientSelfHostedCommunicationService
    {
        /// <summary>
        /// The adapter lambda only forwards .Value, so resolving connectionServiceClient waits
        /// until the base first reads the connection.
        /// </summary>
        public ClientSelfHostedCommunicationService(INamedPipeTextStreamFactory namedPipeTextStreamFactory, 
            ITaskRunner taskRunner, IContainer container, IAsyncEventLoop eventLoop, 
            IDebugOverrides debugOverrides, Lazy<IClientSelfHostedConnectionService> connectionServiceClient) 
            : base(namedPipeTextStreamFactory, taskRunner, container, eventLoop, debugOverrides, 
                  new Lazy<IConnectionServiceClient>(() => connectionServiceClient.Value))
        {
        }

        public T SendCommandOnlyIfConnected<T>(Type type, string registrationName, string methodName, DefaultArgs arguments) where T : DefaultResponse, new()
        {
            // When disconnected, no command is sent: the caller gets a new T with Response set to
            // Shutdown.
            if (!ConnectionServiceClient.IsConnected)
            {
                var defaultResponse = new T();
                defaultResponse.Response = EResponse.Shutdown;
                return defaultResponse;
            }

            return SendCommand<T>(type, registrationName, methodName, arguments);
        }
    }
}
