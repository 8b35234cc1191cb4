/*
 * Supplies a token string, a service string and an enabled flag.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR
{
    public interface IAarrrConfiguration
    {
        string Token { get; }

        string Service { get; }

        bool IsEnabled { get; }
    }
}
