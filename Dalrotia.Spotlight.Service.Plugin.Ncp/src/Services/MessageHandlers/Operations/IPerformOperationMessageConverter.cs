/*
 * Declares turning a PerformOperation message into a NotificationAction, with CanConvert telling
 * whether that message is supported.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    internal interface IPerformOperationMessageConverter
    {
        bool CanConvert(PerformOperation message);

        NotificationAction Convert(PerformOperation message);
    }
}
