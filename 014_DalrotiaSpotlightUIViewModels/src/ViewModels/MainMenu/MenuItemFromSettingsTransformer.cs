using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Helpers;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings.Keys.Product;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    /// <summary>
    /// Exported as IMenuItemDefinitionTransformer, so the container includes it in the transformer
    /// list that MenuItemFactory folds each menu definition through.
    /// </summary>
    [Export(typeof(IMenuItemDefinitionTransformer))]
    public class MenuItemFromSettingsTransformer : IMenuItemDefinitionTransformer
    {
        private readonly IReadOnlyGlobalSettings _globalSettings;
        private readonly IClock _clock;

        private readonly ILogger _logger = LoggerFactory.GetLogger<MenuItemFromSettingsTransformer>();

        public MenuItemFromSettingsTransformer(IReadOnlyGlobalSettings globalSettings, IClock clock)
        {
            _globalSettings = globalSettings;
            _clock = clock;
        }
    }
}
