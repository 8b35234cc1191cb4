/*
 * Text, tooltip and automation id as a view shows them for a label.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common
{
    public interface ILabelViewModel
    {
        string Text { get; }

        string Tooltip { get; }

        string AutomationId { get; }
    }
}
