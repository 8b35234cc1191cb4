/*
 * Defines a service that supplies an email address for the user along with its source.
 */
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services {
    public interface IEmailServiceBase {
        EmailProviderResponse GetEmail();
    }
}
