/*
 * Adapts the common ACP client interface to the broker. Each call builds a broker request or
 * subscription from the common types. Responses and notifications are translated back into the
 * common types, and the caller's own request id is re-attached.
 */
using System;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using DryIocAttributes;
using ServiceStack.Text;
using IAcpClient = Dalrotia.Spotlight.Common.Interface.Acp.IAcpClient;
using Notification = Dalrotia.Spotlight.Common.Interface.Acp.Notification;
using Request = Dalrotia.Spotlight.Common.Interface.Acp.Request;
using Response = Dalrotia.Spotlight.Common.Interface.Acp.Response;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Acp
{
    [ExportEx(typeof(IAcpClient))]
    public class ServiceAcpClient : IAcpClient
    {
        private readonly IAcpMessageBroker _acpMessageBroker;

        public ServiceAcpClient(IAcpMessageBroker acpMessageBroker)
        {
            _acpMessageBroker = acpMessageBroker;
        }

        public event EventHandler<string> ResponseError;

        public void Get(Request request, Action<Response> responseHandler)
        {
            // Only host and path travel to the broker; the caller's id stays local and is attached
            // to the response when it arrives.
            _acpMessageBroker.DispatchRequest(
                Dalrotia.Acp.Messages.Request.Create("GET", request.Host, request.Path), 
                response => responseHandler(new Response(request.Id, response.StatusCode, response.GetRawPayload())));
        }

        public void Post(Request request, Action<Response> responseHandler)
        {
            // The payload text is parsed into a JSON object before dispatch and sent as the
            // request body.
            var jsonObject = JsonSerializer.DeserializeFromString<JsonObject>(request.PayloadJson);
            _acpMessageBroker.DispatchRequest(
                Dalrotia.Acp.Messages.Request.Create("POST", request.Host, request.Path, jsonObject),
                response => responseHandler(new Response(request.Id, response.StatusCode, response.GetRawPayload())));
        }

        public void Subscribe(string host, string path, Action<Notification> notificationHandler)
        {
            // Each notification's raw payload is passed on unchanged inside the common
            // notification type.
            _acpMessageBroker.CreateSubscription(new ResourceLocation(host, path),
                notification => notificationHandler(new Notification(notification.GetRawPayload())));
        }
    }
}
