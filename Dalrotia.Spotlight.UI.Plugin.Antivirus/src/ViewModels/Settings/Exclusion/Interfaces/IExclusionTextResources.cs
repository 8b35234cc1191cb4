/*
 * Contract exposing four read-only string ids, one each for the title, description, button and
 * tooltip text.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public interface IExclusionTextResources
    {
        string TitleLocId { get; }

        string DescriptionLocId { get; }

        string ButtonTextLocId { get; }

        string ToolTipTextLocId { get; }
    }
}
