/*
 * Produces a guard-down AppStatus in two shapes: a Notification and a Resource payload.
 */
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    internal interface IGuardDownStatusFactory
    {
        Notification<AppStatus> CreateGuardDownStatusNotification();

        Resource<AppStatus> CreateGuardDownPayload();
    }
}
