/*
 * Gives the user's email as a Maybe, so the email may be absent.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Services.Profile
{
    public interface IUserInfoProvider
    {
        Maybe<string> Email { get; }
    }
}
