/*
 * Reports the identity assistant as eligible for update notifications only when the service host
 * says it is supported and its license is anything other than BreachMonitorUnlicensed.
 */
using Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IIdentityAssistantNotificationEligibility))]
    internal sealed class IdentityAssistantNotificationEligibilityHost : IIdentityAssistantNotificationEligibility
    {
        private readonly IIdentityAssistantServiceHost _identityAssistantService;

        public IdentityAssistantNotificationEligibilityHost(IIdentityAssistantServiceHost identityAssistantService)
        {
            _identityAssistantService = identityAssistantService;
        }

        /// <summary>
        /// Both host calls run on every read, and the &amp;&amp; skips GetLicense when the feature
        /// is unsupported.
        /// </summary>
        public bool IsEligible => _identityAssistantService.IsSupported().Data &&
                                  _identityAssistantService.GetLicense().Data !=
                                  IdentityAssistLicense.BreachMonitorUnlicensed;
    }
}
