/*
 * Decides whether the identity assistant notification may be shown. The service must report
 * support, and the license must be anything other than Paid.
 */
using Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IIdentityAssistantNotificationEligibility))]
    internal sealed class ClientIdentityAssistantNotificationEligibility : IIdentityAssistantNotificationEligibility
    {
        private readonly IIdentityAssistantServiceClient _identityAssistantService;

        public ClientIdentityAssistantNotificationEligibility(IIdentityAssistantServiceClient identityAssistantService)
        {
            _identityAssistantService = identityAssistantService;
        }

        /// <summary>
        /// Both service calls run on every read, and the license is queried only when support is
        /// true. Only Data is read from either call; a non-success Response status is not checked.
        /// </summary>
        public bool IsEligible => _identityAssistantService.IsSupported().Data
                                  && _identityAssistantService.GetLicense().Data != IdentityAssistLicense.Paid;
    }
}
