/*
 * Creates a web socket connection bound to the given Uri.
 */
using System;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    internal interface IWebSocketConnectionFactory
    {
        IWebSocketConnection Create(Uri uri);
    }
}
