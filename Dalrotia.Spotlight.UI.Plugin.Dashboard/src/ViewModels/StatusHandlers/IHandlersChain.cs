/*
 * Exposes a StatusHandler as the chain of status handlers.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    internal interface IHandlersChain
    {
        StatusHandler Chain { get; }
    }
}
