/*
 * Holds the four commands an IP rule list binds to: add, update, remove, and remove all.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList
{
    internal interface IIpRuleActionHandler
    {
        ICommand AddCommand { get; }
        ICommand UpdateCommand { get; }
        ICommand RemoveCommand { get; }
        ICommand RemoveAllCommand { get; }
    }
}
