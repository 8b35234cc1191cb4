/*
 * Keeps a history that pairs triggers with license information. Add records a pairing, and
 * GetLicense looks up a trigger's license as a Maybe, which may hold no license.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface ITriggerHistory
    {
        void Add(Trigger trigger, LicenseInformation license);
        Maybe<LicenseInformation> GetLicense(Trigger trigger);
    }
}
