/*
 * Declares a boolean check of a trigger against license information.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface ITriggerCondition
    {
        bool IsMet(Trigger trigger, LicenseInformation license);
    }
}
