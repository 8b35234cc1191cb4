/*
 * Declares handlers for PerformOperation messages: CanHandle selects them, and Handle reports
 * success as a bool.
 */
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    internal interface IPerformOperationHandler
    {
        bool CanHandle(PerformOperation message);

        bool Handle(PerformOperation message);
    }
}
