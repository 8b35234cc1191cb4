/*
 * Dashboard view exported to the DryIoc container, which supplies its view model through the
 * constructor as the data context.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Lansazo;
using Dalrotia.Spotlight.UI.Styles.Controls;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.Lansazo
{
    [ExportEx]
    public partial class LansazoSmartScanDashboard : ContainerControl
    {
        public LansazoSmartScanDashboard(LansazoSmartScanDashboardViewModel dataContext)
        {
            // Set before InitializeComponent so XAML bindings resolve against the view model as
            // elements load.
            DataContext = dataContext;

            InitializeComponent();
        }
    }
}
