/*
 * Answers an ACP GET request message by sending its path to the ACP client as a "backend" request
 * and returning the client's status code and body inside a successful reply message. Handle first
 * checks the message id through CanHandle, then waits on a TaskCompletionSource that the client's
 * callback completes.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Acp;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal class AcpGetRequestMessageHandler : IMessageHandler
    {
        private readonly IAcpClient _acpClient;

        public AcpGetRequestMessageHandler(IAcpClient acpClient)
        {
            _acpClient = acpClient;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == AcpGetRequest.MessageId;
        }

        /// <summary>
        /// Turns an asynchronous ACP GET into a synchronous reply by blocking on the callback.
        /// </summary>
        public MessageBase Handle(MessageBase message)
        {
            if (!CanHandle(message))
            {
                throw new ArgumentException($"Unexpected message Id: {message.Id}", nameof(message));
            }

            // The cast relies on the id check above, so a message that carries the AcpGetRequest
            // id but is of another type throws InvalidCastException here.
            AcpGetRequest request = (AcpGetRequest) message;
            
            TaskCompletionSource<AcpGetResponse> tcs = new TaskCompletionSource<AcpGetResponse>();
            Request acpRequest = new Request("backend", request.Path, null);
            _acpClient.Get(acpRequest, response =>
            {
                // A TaskCompletionSource can complete only once, so SetResult throws if the client
                // invokes this callback a second time.
                tcs.SetResult(new AcpGetResponse
                {
                    StatusCode = response.HttpStatusCode,
                    Payload = response.Body
                });
            });

            // Blocks the calling thread until the callback runs; if the client never calls back,
            // this never returns.
            return new MessageBase<AcpGetResponse>
            {
                Result = true,
                Payload = tcs.Task.GetAwaiter().GetResult()
            };
        }
    }
}
