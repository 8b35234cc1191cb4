/*
 * Trigger condition that rejects licenses the IsTrial extension reports as trial, and ignores the
 * trigger. Because the evaluator requires every condition to pass, a trial license never gets an
 * expiration trigger.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerCondition))]
    public class IsNotTrialLicenseCondition : ITriggerCondition
    {
        #region ITriggerCondition

        public bool IsMet(
            Trigger trigger,
            Acp.Resources.ConnectClient.LicenseInformation license)
        {
            return !license.IsTrial();
        }

        #endregion
    }
}
