/*
 * Reports whether a given URL string is reachable.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IUrlReachableChecker
    {
        bool IsReachable(string url);
    }
}
