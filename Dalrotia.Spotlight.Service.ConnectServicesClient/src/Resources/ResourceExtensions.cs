/*
 * Wraps a non-null object as an ACP resource whose attributes are the object itself. The resource
 * type is the ACP name of the static type T, not of the runtime type.
 */
using Dalrotia.Acp.Extensions;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    public static class ResourceExtensions
    {
        public static Resource<T> ToAcpResource<T>(this T obj) where T : class
        {
            Guard.NotNull(obj, nameof(obj));
            return new Resource<T>
            {
                Type = typeof(T).GetAcpTypeName(),
                Attributes = obj
            };
        }
    }
}
