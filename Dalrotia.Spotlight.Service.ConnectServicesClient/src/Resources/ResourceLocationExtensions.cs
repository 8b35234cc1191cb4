/*
 * Finds a location in a collection response by exact host and path. Also recognizes notifications
 * that the antivirus host's /resources location came online (POST) or that a given resource id
 * went away (DELETE).
 */
using System.Linq;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    public static class ResourceLocationExtensions
    {
        public static Maybe<Resource<ResourceLocation>> GetResourceLocation(this CollectionResponse<ResourceLocation> response, string host, string path)
        {
            // A null host or path returns None, so entries whose host or path is null are never
            // matched.
            if (host == null || path == null)
            {
                return Maybe.None;
            }

            return response?.Payload?.Data?.FirstOrDefault(location =>
                location?.Attributes?.Host == host && location.Attributes?.Path == path);
        }

        public static bool IsAvResourceOnlineNotification(this Notification<ResourceLocation> notification)
        {
            var resourceLocation = notification?.Payload?.Data?.Attributes;
            // Online means a POST carrying host "antivirus" and path "/resources". Missing
            // attributes make this false.
            return resourceLocation != null && notification.Verb == "POST" && resourceLocation.Host == "antivirus" && resourceLocation.Path == "/resources";
        }

        public static bool IsAvResourceOfflineNotification(this Notification<ResourceLocation> notification, string avResourceId)
        {
            return notification?.Verb == "DELETE" && notification.Payload?.Data?.Id == avResourceId;
        }
    }
}
