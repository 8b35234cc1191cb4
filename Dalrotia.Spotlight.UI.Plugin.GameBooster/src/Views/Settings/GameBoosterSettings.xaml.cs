/*
 * Code-behind for the settings view. It binds the injected view model and, whenever the
 * exclude-games popup is about to close, clears the played-games list in that view model's
 * exclusion context.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Views.Settings
{
    [ExportEx]
    public partial class GameBoosterSettings : UserControl
    {
        public GameBoosterSettings(GameBoosterSettingsViewModel gameBoosterSettingVm)
        {
            DataContext = gameBoosterSettingVm;
            InitializeComponent();

            // The handler reads the view model from DataContext, so it must keep a
            // GameBoosterSettingsViewModel for the clearing to happen.
            excludeGamesPopup.PopupToBeClosed += ExcludeGamesPopup_Closed;
        }

        private void ExcludeGamesPopup_Closed(object sender, EventArgs e)
        {
            (DataContext as GameBoosterSettingsViewModel)?.AddToExclusionListContext.PlayedGames.Clear();
        }
    }
}
