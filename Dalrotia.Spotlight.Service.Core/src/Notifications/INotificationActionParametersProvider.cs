using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    /// <summary>
    /// The query parameters that a notification action carries, made for one action.
    /// </summary>
    public interface INotificationActionParametersProvider : IAdditionalParametersProvider
    {
    }
}
