/*
 * Builds listeners for the external communication pipe. Each listener wraps a new server instance
 * that shares one pipe name, one security descriptor and one request handler with the others. A
 * listener reads a text message, passes it to the request handler on a thread-pool thread, waits
 * for the response and writes it back on the same pipe. Errors are logged rather than thrown out
 * of ProcessMessages.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    using System;
    using System.IO;
    using System.IO.Pipes;
    using Dalrotia.Acp.Endpoints.NamedPipe;
    using Dalrotia.Acp.Extensions;
    using DryIocAttributes;
    using Serilog;
    using Spotlight.Common.Utils;
    using Spotlight.Common.Utils.Logging;

    [ExportEx(typeof(IExternalCommunicationNamedPipeListenerFactory))]
    public class ExternalCommunicationNamedPipeListenerFactory : IExternalCommunicationNamedPipeListenerFactory
    {
        /// <summary>
        /// 254 is the highest explicit instance count NamedPipeServerStream accepts, so up to that
        /// many listeners can be open on the pipe name at once.
        /// </summary>
        private const int MaxThreads = 254;
        private readonly string _pipeName;
        private readonly IExternalNamedPipeRequestHandler _requestHandler;
        private readonly ITaskRunner _taskRunner;
        private readonly PipeSecurity _pipeSecurity;

        public ExternalCommunicationNamedPipeListenerFactory(IExternalCommunicationPipeNameProvider namedPipeConfig, IExternalNamedPipeRequestHandler requestHandler, ITaskRunner taskRunner)
        {
            _pipeName = namedPipeConfig.PipeName;
            _requestHandler = requestHandler;
            _taskRunner = taskRunner;
            // Built once and given to every server stream this factory creates.
            _pipeSecurity = PipeSecurityFactory.CreatePipeSecurity(true, false);
        }

        public INamedPipeListener CreateListener(bool closeNamedpipe)
        {
            // Message mode keeps each request and each response as a single pipe message; the two
            // zero buffer sizes leave buffer sizing to the system.
            return new RequestResponseNamedPipeListener(
                new NamedPipeServerStream(
                    _pipeName,
                    PipeDirection.InOut,
                    MaxThreads,
                    PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous,
                    0,
                    0,
                    _pipeSecurity),
                _requestHandler, _taskRunner);
        }

        private class RequestResponseNamedPipeListener : NamedPipeListener
        {
            private readonly IExternalNamedPipeRequestHandler _requestHandler;
            private readonly ITaskRunner _taskRunner;
            private readonly ILogger _logger = LoggerFactory.GetLogger<RequestResponseNamedPipeListener>();

            public RequestResponseNamedPipeListener(NamedPipeServerStream pipeServerStream, IExternalNamedPipeRequestHandler requestHandler, ITaskRunner taskRunner)
                : base(pipeServerStream)
            {
                _requestHandler = requestHandler;
                _taskRunner = taskRunner;
            }

            protected override void ProcessMessages()
            {
                try
                {
                    var receivedMessage = PipeServerStream.ReadText();
                    _logger.Debug("External named pipe message recieved : '{ReceivedMessage}'", receivedMessage);
                    // An empty or missing message gets no reply at all.
                    if (string.IsNullOrEmpty(receivedMessage))
                    {
                        return;
                    }

                    // GetResult blocks this listener until the handler's task finishes and
                    // rethrows its exception unwrapped, which the outer catch then logs.
                    var responseMessage = _taskRunner.RunOnThreadPoolThread(() => _requestHandler.HandleRequestAsync(receivedMessage)).GetAwaiter().GetResult();
                    _logger.Debug("External named pipe response: '{ResponseMessage}'", responseMessage);

                    try
                    {
                        PipeServerStream.WriteMessage(responseMessage);
                    }
                    catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is NotSupportedException)
                    {
                        _logger.Debug(e, "Error while writing message to pipe");
                    }
                }
                catch(Exception e)
                {
                    _logger.Error(e, "Error while processing message on external named pipe");
                }
            }
        }
    }
}
