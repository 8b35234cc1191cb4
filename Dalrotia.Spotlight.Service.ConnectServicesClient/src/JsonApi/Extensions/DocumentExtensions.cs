/*
 * Reports whether a document has at least one error; a null document or null error list counts as
 * having none.
 */
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Extensions
{
    public static class DocumentExtensions
    {
        public static bool HasError(this Document document)
        {
            return document?.Errors?.Count > 0;
        }
    }
}
