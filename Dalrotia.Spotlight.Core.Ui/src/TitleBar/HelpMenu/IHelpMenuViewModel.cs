/*
 * Help menu view model. Its popup items come from IHasPopup, and it adds a visibility flag.
 */
namespace Dalrotia.Spotlight.Core.Ui.TitleBar.HelpMenu
{
    using Dalrotia.Spotlight.Core.Ui.TitleBar.Popup;

    public interface IHelpMenuViewModel : IHasPopup
    {
        bool IsVisible { get; }
    }
}
