/*
 * Item contract pairing a RemoveCommand with an ItemRemoved event. That event uses this
 * namespace's sender-only delegate, so handlers receive just the IItemViewModel.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    interface IItemViewModel
    {
        ICommand RemoveCommand { get; }

        event EventHandler<IItemViewModel> ItemRemoved;
    }
}
