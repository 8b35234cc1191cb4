/*
 * Declares one OnClosed callback with no arguments and no result.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    public interface IClosedAware
    {
        void OnClosed();
    }
}
