/*
 * Exposes a name and three localization identifiers for subtitle, description and rule management.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    internal interface IAppRuleActionChangedModel
    {
        string Name { get; }

        string SubTitleLocId { get; }

        string DescriptionLocId { get; }

        string ManageRulesLocId { get; }
    }
}
