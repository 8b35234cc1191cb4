/*
 * View model for one IP rule's details page, exposing its address and action state. Bind takes the
 * rule id and a DetailsMode.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList;
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    internal interface IFirewallIpRuleDetailsViewModel : IViewModelEvents, IViewModel, INotifyPropertyChanged, IIpRuleActionContainer
    {
        void Bind(string ruleId, DetailsMode mode);
    }
}
