/*
 * Code-behind for the settings view, exported with transient reuse so each resolution yields a new
 * instance; the injected view model becomes its DataContext first.
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    [Export]
    [TransientReuse]
    public partial class Settings
    {
        public Settings(SettingsViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
