/*
 * Code-behind for the update settings view, exported with transient reuse, so each resolution
 * builds a new view; the injected view model becomes DataContext before InitializeComponent.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for UpdateSettings.xaml
    /// </summary>
    [Export]
    [Reuse(ReuseType.Transient)]
    public partial class UpdateSettings
    {
        public UpdateSettings(UpdateSettingsViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
