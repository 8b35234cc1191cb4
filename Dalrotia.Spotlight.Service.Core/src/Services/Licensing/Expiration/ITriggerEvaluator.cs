/*
 * Declares evaluation of a trigger against a license, returning true or false.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface ITriggerEvaluator
    {
        bool Evaluate(Trigger trigger, LicenseInformation license);
    }
}
