/*
 * Overlay with a reactive IsShown flag and Show and Hide operations.
 */
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.UI.ViewModels
{
    public interface IOverlayModel
    {
        IReactiveProperty<bool> IsShown { get; }

        void Show();
        void Hide();
    }
}
