/*
 * Holds the four commands an app rule list binds to: add, update, remove one, and remove all.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList
{
    internal interface IAppRuleActionHandler
    {
        ICommand AddCommand { get; }
        ICommand UpdateCommand { get; }
        ICommand RemoveCommand { get; }
        ICommand RemoveAllCommand { get; }
    }
}
