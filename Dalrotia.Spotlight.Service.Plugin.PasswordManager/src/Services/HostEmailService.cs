using System;
using System.Linq;
using System.Net.Mail;

using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;

using Serilog;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Services
{
    [ExportEx( typeof( IEmailServiceHost ) )]
    public class HostEmailService : HostBaseService, IEmailServiceHost
    {
        private readonly IProfileServiceHost _profileService;
        private readonly IRegistry _registry;
        private readonly IImpersonate _impersonate;
        private static readonly ILogger Logger = LoggerFactory.GetLogger< HostEmailService >();

        public HostEmailService(
            IHostCommunicationService host,
            IProfileServiceHost profileService,
            IRegistry registry,
            IImpersonate impersonate )
            : base( host )
        {
            _profileService = profileService;
            _registry = registry;
            _impersonate = impersonate;
        }

        protected override Type ClientServiceType { get { return typeof( IEmailServiceClient ); } }

        public EmailProviderResponse GetEmail()
        {
            // Profile address wins; the Windows account is only tried when the profile lookup
            // fails or gives an empty address.
            var emailFromProfile = GetEmailFromProfile();

            if( !string.IsNullOrEmpty( emailFromProfile ) )
            {
                return EmailProviderResponse.RegisteredUser( emailFromProfile );
            }

            return TryGetUserEmailFromWindowsAccountRegistry();
        }

        public string GetEmailFromProfile()
        {
            var profileResponse = _profileService.GetProfile();

            if( profileResponse.Response == EResponse.Success )
            {
                return profileResponse.Profile.MailAddress;
            }

            // An empty string, not null, signals "no profile address", matching the IsNullOrEmpty
            // check in GetEmail.
            return string.Empty;
        }

        private EmailProviderResponse TryGetUserEmailFromWindowsAccountRegistry()
        {
            try
            {
                // Reads under HKEY_USERS for the active session's user, since this runs as a
                // service and not as that user.
                if( _impersonate.GetActiveUserSid().TryGetValue( out string sid ) )
                {
                    Logger.Information( "Trying to get email address for user with SID user sid {Sid}", sid );
                   
                    var sidMailAddressKey =  sid + "\\Software\\Microsoft\\IdentityCRL\\UserExtendedProperties";

                    // The subkey names themselves are the account e-mail addresses, so no values
                    // are read.
                    var allSubKeys = _registry.GetSubKeyNames( RegistryRoot.Users.Name, sidMailAddressKey, Environment.Is64BitOperatingSystem ).ToList();
                    
                    if( allSubKeys.Any() )
                    {
                        // Only the first subkey is used; MailAddress throws on a malformed name,
                        // which the catch below turns into an empty response.
                        return EmailProviderResponse.WindowsUser( new MailAddress( allSubKeys.First() ).Address);
                    }
                }

                return EmailProviderResponse.Empty;
            }
            catch( Exception ex )
            {
                Logger.Error( ex, " Failed getting keys from Registry" );
                return EmailProviderResponse.Empty;
            }
        }
    }
}
