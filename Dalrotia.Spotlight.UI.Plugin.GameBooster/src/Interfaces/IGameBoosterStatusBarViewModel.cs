/*
 * Contract for a status-bar view model: a settable feature flag, a command to toggle it and a
 * read-only style, with property-change notifications.
 */
using System.ComponentModel;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.Enumerations;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Interfaces
{
    public interface IGameBoosterStatusBarViewModel: INotifyPropertyChanged
    {
        bool IsFeatureOn { get; set; }
        ICommand FeatureToggleCommand { get; }
        StatusBarStyle StatusBarStyle { get; }
    }
}
