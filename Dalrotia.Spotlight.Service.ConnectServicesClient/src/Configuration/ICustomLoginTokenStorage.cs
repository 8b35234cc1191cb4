/*
 * Gives get, clear and availability-check access to one stored login token string.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    public interface ICustomLoginTokenStorage
    {
        string Get();
        void Clear();

        bool IsTokenAvailable { get; }
    }
}
