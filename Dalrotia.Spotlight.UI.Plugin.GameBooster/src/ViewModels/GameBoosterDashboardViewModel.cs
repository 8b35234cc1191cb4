using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.Extensions;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels
{
    /// <summary>
    /// The games the service lists (played games and added ones, without excluded ones); the user
    /// adds a game by picking its executable.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(GameBoosterViewModel))]
    public class GameBoosterDashboardViewModel : GameBoosterBaseViewModel
    {
        private const string GameFileExtensionType = "exe";

        private readonly IGameBoosterServiceClient _gameBoosterService;
        private readonly IGameViewModelFactory _gameViewModelFactory;
        private readonly IOpenFileDialog _openFileDialog;

        public GameBoosterDashboardViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IProduct product,
            INavigationService navigationService,
            GameBoosterViewModel gameBoosterViewModel,
            IGameBoosterServiceClient gameBoosterService,
            IGameViewModelFactory gameViewModelFactory,
            IOpenFileDialog openFileDialog)
            : base(telemetryService, translator, viewResolver, product, navigationService, gameBoosterViewModel)
        {
            _gameBoosterService = gameBoosterService;
            _gameViewModelFactory = gameViewModelFactory;
            _openFileDialog = openFileDialog;
        }

        public ObservableCollection<IGameViewModel> Games { get; } = new ObservableCollection<IGameViewModel>();

        public GameListViewMode ViewMode
        {
            get => GetProperty<GameListViewMode>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Adds the picked executable unless the list holds it already; the new game is marked as
        /// just added.
        /// </summary>
        public ICommand AddGameCommand => GetCommand(nameof(AddGameCommand), () =>
        {
            var path = _openFileDialog.SelectFileWithExtension(GameFileExtensionType);
            if (path == null || Games.Any(game => game.IsPathEquals(path)))
            {
                return;
            }

            _gameBoosterService.AddGameToWhiteList(new GameBoosterAddGameArgs { Path = path });
            TelemetryService.GameBoosterGameListChanged(new TelemetryGameBoosterGameListChangedArgs
            {
                ListType = GameListType.whitelist,
                ChangeSource = GameListChangeSource.tile,
                ChangeType = GameListChangeType.manual,
                Items = new[] { path }
            });
            LoadGames();
            Games.Where(game => game.IsPathEquals(path)).ToList().ForEach(game => game.IsJustAdded = true);
        });

        public override void OnShowView(object previousViewModel)
        {
            InitBreadCrumbNavigation();
            LoadGames();
            base.OnShowView(previousViewModel);
        }

        private void LoadGames()
        {
            var response = _gameBoosterService.GetGameList();
            if (response.Response != EResponse.Ok || response.Games == null)
            {
                return;
            }

            Games.Clear();
            foreach (var game in response.Games)
            {
                Games.Add(_gameViewModelFactory.Create(game));
            }
        }
    }
}
