/*
 * Contract for fetching the account GUID as a string, on demand.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Account
{
    public interface IAccountGuidProvider
    {
        string GetAccountGuid();
    }
}
