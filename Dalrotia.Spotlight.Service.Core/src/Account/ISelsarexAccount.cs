/*
 * Declares one read-only string property, Guid, for account implementations.
 */
namespace Dalrotia.Spotlight.Service.Core.Account
{
    public interface ISelsarexAccount
    {
        string Guid { get; }
    }
}
