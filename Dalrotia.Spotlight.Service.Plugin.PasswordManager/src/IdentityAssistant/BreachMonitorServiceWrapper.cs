/*
 * Runs subscription operations for the email reported by the email service host. It gets a new
 * access token from the authentication service on every call. PrepareParamsAsync collects the
 * email and token, and a null or empty email returns false without contacting the backend.
 * Subscribe and unsubscribe share ChangeSubscription, which picks the backend call from a boolean
 * flag.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Authentication;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IBreachMonitorServiceWrapper))]
    public class BreachMonitorServiceWrapper : IBreachMonitorServiceWrapper
    {
        private readonly IBreachMonitorService _breachMonitorService;
        private readonly IEmailServiceHost _emailService;
        private readonly IAcpAuthenticationService _acpAuthenticationService;

        public BreachMonitorServiceWrapper(IBreachMonitorService breachMonitorService,
                                           IEmailServiceHost emailService,
                                           IAcpAuthenticationService acpAuthenticationService)
        {
            _breachMonitorService = breachMonitorService;
            _emailService = emailService;
            _acpAuthenticationService = acpAuthenticationService;
        }

        public async Task<bool> IsSubscribedAsync()
        {
            var (data, accessToken) = await PrepareParamsAsync();

            // The token has already been requested by this point, so a token is fetched even when
            // there is no email to act on.
            if (string.IsNullOrEmpty(data.Email))
            {
                return false;
            }
            return await _breachMonitorService.IsSubscribedAsync(data, accessToken);
        }

        public async Task<bool> SubscribeAsync()
        {
            return await ChangeSubscription(true);
        }

        public async Task<bool> UnsubscribeAsync()
        {
            return await ChangeSubscription(false);
        }

        /// <summary>
        /// true calls the subscribe endpoint, false the unsubscribe endpoint; the backend's success
        /// flag is returned as is.
        /// </summary>
        private async Task<bool> ChangeSubscription(bool subscribe)
        {
            var (data, accessToken) = await PrepareParamsAsync();

            if (string.IsNullOrEmpty(data.Email))
            {
                return false;
            }

            bool isSuccessful;
            if (subscribe)
            {
                isSuccessful = await _breachMonitorService.SubscribeUserToBreachMonitorAsync(data, accessToken);
            }
            else
            {
                isSuccessful = await _breachMonitorService.UnsubscribeUserFromBreachMonitorAsync(data, accessToken);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Reads only Email from the email response and ignores IsEmailAvailable, so an unavailable
        /// email is caught only when its string is null or empty.
        /// </summary>
        private async Task<(BreachMonitorData, string)> PrepareParamsAsync()
        {
            var emailResponse = _emailService.GetEmail();

            var data = new BreachMonitorData { Email = emailResponse.Email };

            var accessToken = await _acpAuthenticationService.GetNewAccessTokenAsync();

            return (data, accessToken);
        }
    }
}
