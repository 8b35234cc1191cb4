/*
 * Code-behind for the log settings view, exported with transient reuse, so each resolution builds
 * a new view; the injected view model becomes DataContext before InitializeComponent.
 */
using DryIocAttributes;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings.LogSettings;

namespace Dalrotia.Spotlight.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for LogSettings.xaml
    /// </summary>
    [Export]
    [Reuse(ReuseType.Transient)]
    public partial class LogSettings
    {
        public LogSettings(LogSettingsViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
