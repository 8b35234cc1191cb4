/*
 * Supplies the User-Agent string for outgoing requests.
 */
namespace Dalrotia.Oxygen.Common
{
    public interface IUserAgentProvider
    {
        string UserAgent { get; }
    }
}
