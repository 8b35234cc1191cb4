/*
 * Declares a one-method contract whose implementations return a string wrapped in Maybe.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    public interface IMaskedIpAddressProvider
    {
        Maybe<string> GetMaskedIpAddress();
    }
}
