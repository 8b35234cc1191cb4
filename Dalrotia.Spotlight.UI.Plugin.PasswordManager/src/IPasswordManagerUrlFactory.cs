/*
 * Adds a base URL to the general URL factory contract.
 */
using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager
{
    public interface IPasswordManagerUrlFactory : IUrlFactory
    {
        string BaseUrl { get; }
    }
}
