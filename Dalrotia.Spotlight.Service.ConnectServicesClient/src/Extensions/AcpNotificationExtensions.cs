/*
 * Pulls the attributes out of a posted JSON:API notification, giving None for any other verb or
 * for missing data.
 */
using Dalrotia.Acp.Messages;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions
{
    internal static class AcpNotificationExtensions
    {
        public static Maybe<T> GetPostedData<T>(this Dalrotia.Acp.Messages.JsonApi.Notification<T> notification) where T : class
        {
            // The null-conditional chain makes a missing payload, data or attributes yield None
            // instead of throwing.
            return notification.Verb == StandardVerb.Post.Value
                   && notification.Payload?.Data?.Attributes != null
                ? Maybe.Some(notification.Payload.Data.Attributes)
                : Maybe<T>.None;
        }
    }
}
