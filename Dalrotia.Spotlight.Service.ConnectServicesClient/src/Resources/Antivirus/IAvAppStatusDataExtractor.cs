/*
 * Reads two values from app status data: an optional timeout from one AppStatus, and a status
 * string from a response that may be absent.
 */
using System;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    public interface IAvAppStatusDataExtractor
    {
        TimeSpan? ExtractTimeout(AppStatus appStatus);

        string ExtractStatus(Maybe<CollectionResponse<AppStatus>> maybeResponse);
    }
}
