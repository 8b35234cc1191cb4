/*
 * OnClosing returns Continue or Cancel, letting implementers veto a pending close.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    public interface IClosingAware
    {
        CloseInterceptionResult OnClosing();
    }

    public enum CloseInterceptionResult
    {
        Continue,
        Cancel
    }
}
