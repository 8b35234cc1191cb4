/*
 * Exposes OAuth tokens pushed by the backend over the ACNS connection as an observable stream.
 * Each NotificationReceived event is kept only if it comes from the backend sender on the
 * /v2/oauth path. Its token is extracted by serializing the notification to JSON and reading the
 * payload member back as an OAuthToken. All subscribers share one event hookup.
 */
using System;
using System.Reactive.Linq;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications;
using DryIocAttributes;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IManagedService))]
    [ExportEx(typeof(IAcnsTokensFeed))]
    internal class OAuthNotificationHandler : IManagedService, IAcnsTokensFeed
    {
        private readonly IObservable<OAuthToken> _acnsTokens;
    
        public OAuthNotificationHandler(IAcnsConnectionManager acnsConnection)
        {
             // Publish().RefCount() attaches a single handler when the first observer subscribes
             // and detaches it when the last subscription is disposed. The event is looked up by
             // its name string, so renaming the event breaks this at run time.
             _acnsTokens = Observable.FromEventPattern<AcnsMessageReceivedEventArgs>(acnsConnection, "NotificationReceived")
                                     .Select(x => x.EventArgs)
                                     .Where(IsAuthMessageFromBackend)
                                     .Select(ExtractToken)
                                     .Publish()
                                     .RefCount();
        }
        
        public IDisposable Subscribe(IObserver<OAuthToken> observer)
        {
            return _acnsTokens.Subscribe(observer);
        }
        
        private bool IsAuthMessageFromBackend(AcnsMessageReceivedEventArgs e)
        {
            return e.Message.Sender == "backend" && e.Message.Path == "/v2/oauth";
        }
        
        private OAuthToken ExtractToken(AcnsMessageReceivedEventArgs e)
        {
            // An exception thrown during this conversion reaches observers as OnError and ends the
            // stream.
            return ConvertToOauthNotification(new Notification(e.Message)).Payload;
        }
        
        private static OauthNotification ConvertToOauthNotification(Notification notification)
        {
            return JsonConvert.DeserializeObject<OauthNotification>(AcpMessageSerializer.Instance.SerializeToJson(notification));
        }
        
        [System.Runtime.Serialization.DataContract]
        private class OauthNotification
        {
            [System.Runtime.Serialization.DataMember(Name = "payload")]
            public OAuthToken Payload { get; set; }
        }
    }
}
