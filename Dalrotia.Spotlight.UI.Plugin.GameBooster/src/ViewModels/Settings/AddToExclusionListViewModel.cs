namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;

    /// <summary>
    /// The picker of played games to exclude: it lists the games the service knows that are not
    /// excluded yet; Add reports the selection through ClosePopup.
    /// </summary>
    public class AddToExclusionListViewModel : AddCancelPopupViewModel
    {
        public ObservableCollection<SelectableGameViewModel> PlayedGames { get; } = new ObservableCollection<SelectableGameViewModel>();

        public void Initialize(IGameBoosterServiceClient gameBoosterClient, List<string> excludedGames)
        {
            PlayedGames.Clear();
            var response = gameBoosterClient.GetGameList();
            if (response.Response != EResponse.Ok || response.Games == null)
            {
                return;
            }

            foreach (var game in response.Games.Where(game => !excludedGames.Contains(game.Path, StringComparer.OrdinalIgnoreCase)))
            {
                PlayedGames.Add(new SelectableGameViewModel(game));
            }
        }
    }
}
