/*
 * Trigger condition that is met only for licenses whose type is anything other than Free. The
 * trigger argument is ignored, so a free license fails regardless of which trigger was built.
 */
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerCondition))]
    public class IsNotFreeLicenseCondition : ITriggerCondition
    {
        #region ITriggerCondition

        public bool IsMet(
            Trigger trigger,
            LicenseInformation license)
        {
            return license.Type != LicenseType.Free;
        }

        #endregion
    }
}
