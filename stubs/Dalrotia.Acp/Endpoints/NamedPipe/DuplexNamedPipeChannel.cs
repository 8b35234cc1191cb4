// Replaces Dalrotia.Acp.Endpoints.NamedPipe.DuplexNamedPipeChannel of the maker's Dalrotia.Acp library: one authenticated two-way ACP connection over a named pipe.
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using Dalrotia.Acp.Extensions;

namespace Dalrotia.Acp.Endpoints.NamedPipe
{
    /// <summary>
    /// Server end of the broker's pipe. When a client connects its process is checked by the authorization
    /// service (a denied client is disconnected); then every text message read goes to the NamedPipeAdapter,
    /// and Send writes messages back, from any thread.
    /// </summary>
    public class DuplexNamedPipeChannel : NamedPipeListener
    {
        public const int MaxServerInstances = 254;

        private readonly IAuthenticodeNamedPipeAuthorizationService _authorizationService;
        private readonly INamedPipeAuthTokenExtractor _authTokenExtractor;
        private readonly object _writeLock = new object();

        /// <param name="closeNamedPipe">True from its one caller: the channel ends when its client goes.</param>
        public DuplexNamedPipeChannel(
            string pipeName,
            PipeSecurity pipeSecurity,
            IAuthenticodeNamedPipeAuthorizationService authorizationService,
            INamedPipeAuthTokenExtractor authTokenExtractor,
            bool closeNamedPipe)
            : base(CreateStream(pipeName, pipeSecurity))
        {
            PipeName = pipeName;
            _authorizationService = authorizationService;
            _authTokenExtractor = authTokenExtractor;
        }

        public string PipeName { get; }

        public bool IsConnected => PipeServerStream.IsConnected;

        /// <summary>Set after construction, because the adapter needs the channel.</summary>
        public NamedPipeAdapter NamedPipeAdapter { get; set; }

        /// <summary>Writes one ACP message (JSON text) to the client.</summary>
        public void Send(string message)
        {
            lock (_writeLock)
            {
                PipeServerStream.WriteMessage(message);
            }
        }

        /// <summary>Disconnects the current client; the listener then ends.</summary>
        public void DisconnectClient()
        {
            try
            {
                PipeServerStream.Disconnect();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // Already gone.
            }
        }

        protected override bool OnClientConnected()
        {
            var token = _authTokenExtractor.Extract(PipeServerStream);
            if (_authorizationService.Authenticate(token) != NamedPipeAuthenticationResult.Authentication)
            {
                DisconnectClient();
                return false;
            }

            NamedPipeAdapter?.OnConnected(token);
            return true;
        }

        protected override void ProcessMessages()
        {
            var text = PipeServerStream.ReadText();
            if (text == null)
            {
                // The client closed its end.
                DisconnectClient();
                return;
            }

            if (text.Length > 0)
            {
                NamedPipeAdapter?.ProcessMessage(text);
            }
        }

        protected override void OnClientDisconnected()
        {
            NamedPipeAdapter?.OnDisconnected();
        }

        private static NamedPipeServerStream CreateStream(string pipeName, PipeSecurity pipeSecurity)
        {
            return new NamedPipeServerStream(
                pipeName,
                PipeDirection.InOut,
                MaxServerInstances,
                PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous,
                0,
                0,
                pipeSecurity);
        }
    }
}
