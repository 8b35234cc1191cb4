/*
 * Holds app status data as two separate entries, a collection response and a notification. Each
 * entry has its own Has flag, UpdateFrom overload and getter, and UpdateCachedStatus takes a new
 * status string.
 */
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    internal interface IAvAppStatusCache
    {
        bool HasCachedResponse { get; }

        bool HasCachedNotification { get; }

        CollectionResponse<AppStatus> GetCachedResponse(string id);

        Notification<AppStatus> GetCachedNotification();

        void UpdateFrom(CollectionResponse<AppStatus> response);

        void UpdateFrom(Notification<AppStatus> notification);

        void UpdateCachedStatus(string newStatus);
    }
}
