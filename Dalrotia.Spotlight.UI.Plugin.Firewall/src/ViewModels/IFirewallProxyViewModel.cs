/*
 * Switches the firewall UI among the status page, the app-rule and IP-rule list pages, their
 * details pages and the add-rule dialogs.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    internal interface IFirewallProxyViewModel
    {
        void ShowStatusPage();
        void ShowRulesListPage();
        void ShowRuleDetails(string appPath);
        void ShowAddRuleDialog(string appPath);

        void ShowIpRulesListPage();
        void ShowIpRuleDetails(string ruleId);
        void ShowAddIpRuleDialog(string ruleId);
    }
}
