/*
 * Get, Post and Subscribe all return void, so replies and pushed notifications come back only
 * through ResponseReceived and NotificationReceived. Subscribe to those events before sending a
 * request.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IAcpClientServiceBase
    {
        event EventHandler<AcpClientResponseReceivedArgs> ResponseReceived;
        event EventHandler<AcpClientNotificationReceivedArgs> NotificationReceived;

        void Get(AcpClientRequestArgs acpClientRequestArgs);
        void Post(AcpClientRequestArgs acpClientRequestArgs);
        void Subscribe(AcpClientSubscribeArgs acpClientSubscribeArgs);
    }
}
