/*
 * Exclusion view-model contract that pairs four display strings with an ObservableCollection of
 * IExclusionItem and two ICommands. Because Items is observable, additions and removals notify
 * bound views.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public interface IExclusionViewModel
    {
        string Title { get; }

        string Description { get; }

        string ButtonText { get; }

        string ToolTipText { get; }

        ObservableCollection<IExclusionItem> Items { get; }

        ICommand AddItem { get; }

        ICommand RemoveItem { get; }
    }
}
