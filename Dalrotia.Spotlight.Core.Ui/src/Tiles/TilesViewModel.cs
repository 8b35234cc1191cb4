/*
 * TilesViewModel keeps an observable collection of tile view models in step with one category's
 * tiles. It subscribes to the registry's category feed, turns each tile into a view model via the
 * factory, and sorts by RelativeOrder. It then moves change sets to the UI scheduler and binds
 * them into the collection. TileViewModel wraps one tile. It copies the tile's identity, and its
 * open command runs the tile's command together with telemetry. Title, Description and IconPath
 * are read through keys built from the category and tile names, and language changes trigger fresh
 * reads of Title and Description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using DynamicData;
using DynamicData.Binding;

namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    internal class TilesViewModel : Prism.Mvvm.BindableBase, ITilesViewModel
    {
        private readonly System.IDisposable _tilesSubscription;
        /// <summary>
        /// Filled only through Bind in the pipeline below; Tiles exposes this same collection to
        /// the view.
        /// </summary>
        private readonly IObservableCollection<ITileViewModel> _tiles = new ObservableCollectionExtended<ITileViewModel>();

        public TilesViewModel(
            ICategory category,
            ITilesSource tilesSource,
            IFactory<ITile, ITileViewModel> tileFactory,
            [Import("UiScheduler")] IScheduler uiScheduler)
        {
            // ObserveOn precedes Bind so the bound collection is changed on the UI scheduler.
            // DisposeMany disposes each created view model when its tile is removed or replaced,
            // and all of them when the subscription is disposed.
            _tilesSubscription = tilesSource.GetCategoryFeed(category)
                .Transform(tileFactory.Create)
                .Sort(SortExpressionComparer<ITileViewModel>.Ascending(t => t.RelativeOrder))
                .ObserveOn(uiScheduler)
                .Bind(_tiles)
                .DisposeMany()
                .Subscribe();
        }

        public IEnumerable<ITileViewModel> Tiles => _tiles;

        public void Dispose()
        {
            _tilesSubscription.Dispose();
        }
    }

    internal sealed class TileViewModel : DisposableViewModel, ITileViewModel
   {
        private readonly Common.Interface.ITranslator _translator;
        private readonly Core.Telemetry.ITelemetry _telemetry;
        private readonly Resources.IImagePathProvider _imagePathProvider;
        private readonly string _categoryName;
        private readonly string _telemetryName;

        public TileViewModel(
            ITile tile,
            Common.Interface.ITranslator translator,
            Core.Telemetry.ITelemetry telemetry,
            Resources.IImagePathProvider imagePathProvider)
        {
            _translator = translator;
            _telemetry = telemetry;
            _imagePathProvider = imagePathProvider;

            _categoryName = tile.Category.Name;
            _telemetryName = tile.TelemetryName;

            Kind = tile.Kind;
            Name = tile.Name;
            RelativeOrder = tile.RelativeOrder;

            // Prism's CompositeCommand runs every registered command on execute, so opening a tile
            // also sends telemetry; it can execute only while all registered commands can.
            var commands = new Prism.Commands.CompositeCommand();
            commands.RegisterCommand(tile.Command);
            commands.RegisterCommand(new Prism.Commands.DelegateCommand(SendTelemetry));

            OpenCommand = commands;

            // Title and Description are computed on each read, so raising change notifications
            // makes bindings fetch them again in the new language.
            AddAnchor(_translator.LanguageChangeFeed.Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(Description));
            }));
        }

        public string Name { get; }

        public double RelativeOrder { get; }

        /// <summary>
        /// Example: category name "Security" and tile name "Scan" give the key
        /// "SecurityScanTileTitle".
        /// </summary>
        public string Title => _translator.Translate($"{_categoryName}{Name}TileTitle");

        public string Description => _translator.Translate($"{_categoryName}{Name}TileDescription");

        /// <summary>
        /// With the same names the image key would be "imgSecurityScanTile".
        /// </summary>
        public string IconPath => _imagePathProvider.GetImagePath($"img{_categoryName}{Name}Tile");

        public ICommand OpenCommand { get; }

        public TileKind Kind { get; }

        private void SendTelemetry()
        {
            // Sends two events: a category click formatted with the category name, and a generic
            // button click whose value joins the lowercased category name and the unchanged tile
            // name, e.g. "security_Scan".
            _telemetry.CreateEvent(string.Format(
                Enums.EnumValues.GetDescription(Telemetry.TelemetryEvent.CategoryClick), _categoryName))
                .WithProperty(Core.Telemetry.TelemetryProperties.CategoryButtonClick(_categoryName, _telemetryName)).Send();
            _telemetry
                .CreateEvent(Enums.EnumValues.GetDescription(Telemetry.TelemetryEvent.ButtonClick))
                .WithProperty(Core.Telemetry.TelemetryProperties.ButtonClick($"{_categoryName.ToLower()}_{Name}")).Send();
        }
    }
}
