/*
 * Code-behind that builds the GameBooster view and binds it to the injected GameBoosterViewModel.
 */
using System.ComponentModel.Composition;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Views
{
    [ExportEx]
    public partial class GameBooster
    {
        public GameBooster(GameBoosterViewModel gameBoosterViewModel)
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            DataContext = gameBoosterViewModel;
        }
    }
}
