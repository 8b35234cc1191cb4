/*
 * Code-behind that builds the incompatible-hardware view and binds it to the injected
 * GameBoosterIncompatibleViewModel.
 */
using System.ComponentModel.Composition;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Views
{
    [ExportEx]
    public partial class GameBoosterIncompatible
    {
        public GameBoosterIncompatible(GameBoosterIncompatibleViewModel gameBoosterIncompatibleViewModel)
        {
            DataContext = gameBoosterIncompatibleViewModel;
            InitializeComponent();
        }
    }
}
