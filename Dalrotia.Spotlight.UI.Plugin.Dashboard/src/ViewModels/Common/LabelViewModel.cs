using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common
{
    /// <summary>
    /// A label with its text and tooltip translated; a label without a tooltip id has no tooltip.
    /// </summary>
    internal sealed class LabelViewModel : ILabelViewModel
    {
        public LabelViewModel(ILabel label, ITranslator translator)
        {
            Text = translator.Translate(label.LocId);
            Tooltip = label.TooltipLocId == null ? null : translator.Translate(label.TooltipLocId);
            AutomationId = label.AutomationId;
        }

        public string Text { get; }

        public string Tooltip { get; }

        public string AutomationId { get; }
    }
}
