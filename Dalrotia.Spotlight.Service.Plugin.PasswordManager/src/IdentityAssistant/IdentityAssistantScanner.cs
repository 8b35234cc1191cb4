/*
 * Works out the user's identity-assistant state from their email address. ScanAsync stops early
 * when no email is available. It reports Subscribed only when the user is licensed and the
 * breach-monitor cache says the email is subscribed. Otherwise it fetches breach data and maps it
 * to a state, and only that last path fills the breach count.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IIdentityAssistantScanner))]
    public class IdentityAssistantScanner : IIdentityAssistantScanner
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantScanner>();
        private readonly IEmailServiceHost _emailServiceHost;
        private readonly IBreachMonitorServiceCache _breachMonitorServiceCache;
        private readonly IIdentityAssistantLicense _identityAssistantLicense;

        public IdentityAssistantScanner(
            IEmailServiceHost emailServiceHost,
            IBreachMonitorServiceCache breachMonitorServiceCache,
            IIdentityAssistantLicense identityAssistantLicense)
        {
            _breachMonitorServiceCache = breachMonitorServiceCache;
            _emailServiceHost = emailServiceHost;
            _identityAssistantLicense = identityAssistantLicense;
        }

        public async Task<ScanResult> ScanAsync()
        {
            var emailResponse = _emailServiceHost.GetEmail();
            if (!emailResponse.IsEmailAvailable)
            {
                _logger.Verbose("No email available: {Email}, {Source}", emailResponse.Email, emailResponse.EmailSource);
                return new ScanResult(IdentityAssistantState.EmailNotAvailable, emailResponse.Email, emailResponse.EmailSource);
            }

            // One request object serves both the subscription check and the breach lookup, so both
            // see the same email.
            var breachedMonitorData = new BreachMonitorData { Email = emailResponse.Email };
            if (await IsSubscribed(breachedMonitorData))
            {
                _logger.Verbose("Is subscribed: {Email}, {Source}", emailResponse.Email, emailResponse.EmailSource);
                return new ScanResult(IdentityAssistantState.Subscribed, emailResponse.Email, emailResponse.EmailSource);
            }

            var breachedData = await _breachMonitorServiceCache.GetBreachedDataAsync(breachedMonitorData);
            _logger.Verbose("Not subscribed: {Email}, {Source}, {HasBreaches}, {Count}", emailResponse.Email, emailResponse.EmailSource, breachedData.HasBreaches, breachedData.BreachesCount);
            // BreachesCount is set only here; the two earlier returns leave it null.
            return new ScanResult(GetBreachState(breachedData), emailResponse.Email, emailResponse.EmailSource, breachedData.BreachesCount);
        }

        private async Task<bool> IsSubscribed(BreachMonitorData breachMonitorData)
        {
            var isLicensed = _identityAssistantLicense.HasBundleLicense();
            if (!isLicensed)
            {
                // The standalone check goes to the backend, so it runs only when the bundle
                // license is missing.
                isLicensed = await _identityAssistantLicense.HasStandaloneLicenseAsync();
            }
            // An unlicensed user counts as not subscribed whatever the cache holds, and the &&
            // then skips the cache call.
            return isLicensed && await _breachMonitorServiceCache.IsSubscribedAsync(breachMonitorData);
        }

        private IdentityAssistantState GetBreachState(BreachedData breachData)
        {
            // A clean email maps to EmailNotAvailable, the same state used when no email exists;
            // only an email with breaches gets LicensedBreached.
            if (!breachData.HasBreaches)
            {
                return IdentityAssistantState.EmailNotAvailable;
            }
            return IdentityAssistantState.LicensedBreached;
        }
    }
}
