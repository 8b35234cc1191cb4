/*
 * Exposes popup entries as an ObservableCollection, so bound views follow additions and removals.
 */
namespace Dalrotia.Spotlight.Core.Ui.TitleBar.Popup
{
    using System.Collections.ObjectModel;

    public interface IHasPopup
    {
        ObservableCollection<PopupItemViewModel> Items { get; }
    }
}
