/*
 * Declares the read-only bearer token string that a user account exposes.
 */
namespace Dalrotia.Spotlight.Service.Core.Account
{
    public interface IUserAccount
    {
        string BearerToken { get; }
    }
}
