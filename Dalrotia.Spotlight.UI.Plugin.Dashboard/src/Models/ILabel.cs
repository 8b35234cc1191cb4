/*
 * Describes a label by its LocId and TooltipLocId keys plus an automation id.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
    public interface ILabel
    {
        string LocId { get; }

        string TooltipLocId { get; }

        string AutomationId { get; }
    }
}
