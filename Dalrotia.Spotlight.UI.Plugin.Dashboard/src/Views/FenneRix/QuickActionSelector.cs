/*
 * View built by the container with a QuickActionSelectorViewModel, assigned as DataContext before
 * InitializeComponent so the loaded XAML binds against it.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Buttons;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    [ExportEx]
    public partial class QuickActionSelector
    {
        public QuickActionSelector(QuickActionSelectorViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
