/*
 * Defines a validation contract whose single method takes a request of app events and returns them
 * paired with metadata.
 */
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AppEvents
{
    internal interface IAppEventsRequestValidator
    {
        (Resource<AppEvent> appEvents, AppEventMetaData metaData) Validate(Request<AppEvent> request);
    }
}
