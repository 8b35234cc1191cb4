/*
 * Keeps the last app-status collection response and the last app-state notification in memory. It
 * hands out copies of them with the requester's id and the proxy sender. Incoming notifications
 * patch the cached response when they are PUTs, and replace the cached notification when they
 * carry app state. UpdateCachedStatus rewrites the status attribute in both.
 */
using System.Linq;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    [ExportEx(typeof(IAvAppStatusCache))]
    internal class AvAppStatusCache : IAvAppStatusCache
    {
        private CollectionResponse<AppStatus>? _cachedResponse;
        private Notification<AppStatus>? _cachedNotification;

        public bool HasCachedResponse => _cachedResponse != null;
        public bool HasCachedNotification => _cachedNotification != null;

        /// <summary>
        /// Rebuilds the response under the caller's id with the cached status code and payload, so
        /// each requester gets its own id.
        /// </summary>
        public CollectionResponse<AppStatus>? GetCachedResponse(string id)
        {
            if (_cachedResponse != null)
            {
                return Response.CreateCollection(id, _cachedResponse.StatusCode, _cachedResponse.Payload);
            }

            return null;
        }

        public Notification<AppStatus>? GetCachedNotification()
        {
            if (_cachedNotification == null)
            {
                return null;
            }

            // The returned notification is built from a clone and gets Sender set to the proxy
            // host.
            var notification = Notification<AppStatus>.ConvertFrom(Notification.Clone(_cachedNotification));
            notification.Sender = "launcher.proxy.antivirus";
            return notification;
        }

        public void UpdateFrom(CollectionResponse<AppStatus> response)
        {
            _cachedResponse = response;
        }

        /// <summary>
        /// A null notification is ignored. A PUT carrying data patches the cached response, which
        /// does nothing when no response is cached yet. Any notification with app-state data,
        /// whatever its verb, becomes the cached notification.
        /// </summary>
        public void UpdateFrom(Notification<AppStatus>? notification)
        {
            if (notification == null)
            {
                return;
            }

            var appStatusResource = notification.Payload?.Data;
            if (notification.Verb == "PUT" && appStatusResource != null)
            {
                _cachedResponse?.ReplaceStatus(appStatusResource);
            }

            if (appStatusResource != null && appStatusResource.IsAppState())
            {
                _cachedNotification = notification;
            }
        }

        /// <summary>
        /// Parts that are not cached are skipped through null propagation, so calling this before
        /// anything is cached changes nothing.
        /// </summary>
        public void UpdateCachedStatus(string newStatus)
        {
            var appState = _cachedResponse?.Payload?.Data?.FirstOrDefault(a => a.IsAppState());
            appState?.Attributes?.SetStatusAttribute(newStatus);

            _cachedNotification?.Payload?.Data?.Attributes?.SetStatusAttribute(newStatus);
        }
    }
}
