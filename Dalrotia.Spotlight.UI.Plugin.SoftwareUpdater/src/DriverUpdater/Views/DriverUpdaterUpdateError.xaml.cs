/*
 * Exported view that takes the update-error view model from the container and sets it as data
 * context before loading its markup.
 */
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Views
{
    [ExportEx]
    public partial class DriverUpdaterUpdateError
    {
        public DriverUpdaterUpdateError(DriverUpdaterUpdateErrorViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
