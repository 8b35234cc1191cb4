using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    /// <summary>
    /// The URL factory of the identity assistant pages: builds the identity assistant FAQ address
    /// itself and leaves the others to the general factory.
    /// </summary>
    public interface IIdentityAssistantUrlFactory : IUrlFactory
    {
    }
}
