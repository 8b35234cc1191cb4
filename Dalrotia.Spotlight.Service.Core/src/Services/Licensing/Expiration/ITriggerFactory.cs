/*
 * Declares creating a trigger from license information; the result may be absent when no trigger
 * is created.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface ITriggerFactory
    {
        Maybe<Trigger> Create(LicenseInformation license);
    }
}
