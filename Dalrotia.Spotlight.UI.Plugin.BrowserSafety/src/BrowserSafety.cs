/*
 * Adds a privacy tile to the app's tile registry through a Prism module. The tile's command opens
 * a page in the default browser. Prism calls RegisterTypes before OnInitialized, so the tile type
 * is registered when OnInitialized resolves it with its injected services. The page depends on the
 * detected default browser: Opera, Chrome, Firefox and Edge each get their own extension URL, and
 * anything else gets the website URL.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.BrowserSafety.Tiles;
using Prism.Ioc;
using Prism.Modularity;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.BrowserSafety
{
    internal sealed class BrowserSafetyModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // This is a transient registration, so each Resolve builds a new tile; only the one
            // resolved in OnInitialized is added to the registry.
            containerRegistry.Register<BrowserSafetyTile>();
        }
        
        public void OnInitialized(IContainerProvider containerProvider)
        {
            var browserSafetyTile = containerProvider.Resolve<BrowserSafetyTile>();
            containerProvider.Resolve<ITilesRegistry>().Add(browserSafetyTile);
        }
    }

    namespace Tiles
    {
        using System.Windows.Input;
        using Core.Ui.MainMenu.Categories;
        using Prism.Commands;
        using static Core.Ui.MainMenu.Categories.KnownCategories;

        /// <summary>
        /// Tile in the Privacy category; apart from the injected services and the logger it holds
        /// no mutable state.
        /// </summary>
        internal sealed class BrowserSafetyTile : ITile
        {
            private readonly ILogger _logger = LoggerFactory.GetLogger<BrowserSafetyTile>(Component.Spotlight);

            private readonly IMessageBox _messageBox;
            private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
            private readonly IBrowserSafety _browserSafety;
            private readonly IInstalledBrowsers _installedBrowsers;
            private readonly IFileSystemBackend _fileSystem;

            public BrowserSafetyTile(IMessageBox messageBox, IDefaultBrowserLauncher defaultBrowserLauncher, 
                IBrowserSafety browserSafety, IInstalledBrowsers installedBrowsers, IFileSystemBackend fileSystem)
            {
                _messageBox = messageBox;
                _defaultBrowserLauncher = defaultBrowserLauncher;
                _browserSafety = browserSafety;
                _installedBrowsers = installedBrowsers;
                _fileSystem = fileSystem;

                // The command is created once, but GetShopUrl runs on every execution, so a change
                // of default browser between clicks is picked up.
                Command = new DelegateCommand(RedirectToBrowserShop);
            }

            public ICategory Category => Privacy;

            public double RelativeOrder => 10000;

            public string Name => "BrowserSafety";

            public string TelemetryName => "BrowserSafety";

            public ICommand Command { get; }

            public TileKind Kind => TileKind.Default;

            private void RedirectToBrowserShop()
            {
                var shopUrl = GetShopUrl();
                _logger.Information("Open browser with link: {ShopUrl}", shopUrl);

                // The launcher reports failure through its return value, which leads to a log
                // entry and an error box; exceptions thrown by Open are not caught here.
                if (!_defaultBrowserLauncher.Open(shopUrl))
                {
                    _logger.Error("Cannot open url in browser: {ShopUrl}", shopUrl);
                    _messageBox.ShowError("" , "");
                }
            }

            private Uri GetShopUrl()
            {
                var defaultBrowser = _installedBrowsers.Default();
                // The null-conditional call makes "no default browser" and "no browser data" both
                // end in the website fallback below.
                var browserData = defaultBrowser?.GetBrowserData(_fileSystem);
                
                if (browserData == null)
                    return _browserSafety.WebsiteUrl;

                // For example, a Firefox default gives FirefoxExtensionUrl, while a browser type
                // not listed here falls to the default branch and gets the website URL.
                switch (browserData.Type)
                {
                    case BrowserType.Opera:
                        return _browserSafety.OperaExtensionUrl;
                    case BrowserType.Chrome:
                        return _browserSafety.ChromeExtensionUrl;
                    case BrowserType.Firefox:
                        return _browserSafety.FirefoxExtensionUrl;
                    case BrowserType.Edge:
                        return _browserSafety.EdgeExtensionUrl;
                    default:
                        return _browserSafety.WebsiteUrl;
                }
            }
        }
    }
}
