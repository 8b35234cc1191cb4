/*
 * Code-behind for the language and appearance settings view, exported through the composition
 * Export attribute; the constructor sets the injected view model as DataContext before loading the
 * XAML.
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings;

namespace Dalrotia.Spotlight.UI.Views.Settings
{
    /// <summary>
    ///   Interaction logic for LanguageAndAppearanceSettings.xaml.
    /// </summary>
    [Export]
    public partial class LanguageAndAppearanceSettings
    {
        public LanguageAndAppearanceSettings(LanguageAndAppearanceSettingsViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
