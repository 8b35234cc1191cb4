using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.UserControls
{
    /// <summary>
    /// The size summary of the optimizer's selection, shown beside the result page's buttons,
    /// which move aside when it does not fit next to them.
    /// </summary>
    public class SizeSummaryControl : UserControl
    {
    }
}
