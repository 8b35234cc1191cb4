/*
 * Activates the main page or an animated page by type, and reports whether the plans popup is
 * open.
 */
using Dalrotia.Spotlight.Core.Ui.Animations;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    public interface IWindowPresenter
    {
        bool IsPlansPopupOpen { get; }
        void ActivateMainPage();
        void ActivatePage<T>(IAnimation animation);
    }
}
