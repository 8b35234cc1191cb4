using System.Collections.Generic;
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
    /// <summary>
    /// Exposes the JSON API errors carried by a failed response.
    /// </summary>
    public interface IErrorContainer
    {
        IReadOnlyCollection<Error> Errors { get; }
    }
}
