/*
 * View model for one app rule's details page. Bind takes the application path and a DetailsMode,
 * which chooses whether the add dialog is shown.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList;
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    internal interface IFirewallAppRuleDetailsViewModel : IRuleActionContainer, IViewModelEvents, IViewModel, INotifyPropertyChanged
    {
        void Bind(string appPath, DetailsMode mode);
    }
}
