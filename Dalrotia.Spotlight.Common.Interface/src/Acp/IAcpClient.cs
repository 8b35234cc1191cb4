/*
 * Declares a callback-style client: Get and Post pass each Response to a handler, Subscribe
 * delivers Notifications for a host and path, and ResponseError carries a string.
 */
using System;
using Dalrotia.Acp.Resources;

namespace Dalrotia.Spotlight.Common.Interface.Acp
{
    public interface IAcpClient
    {
        event EventHandler<string> ResponseError;

        void Get(Request request, Action<Response> responseHandler);
        void Post(Request request, Action<Response> responseHandler);
        void Subscribe(string host, string path, Action<Notification> notificationHandler);
    }
}
