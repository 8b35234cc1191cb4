/*
 * Assembles the app-list converter from injected services. It holds the telemetry client, icon
 * converter, product updater and color scheme selector, and hands them to a new converter and to
 * the state view-model factory that converter uses.
 */
using DryIocAttributes;
using JetBrains.Annotations;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
    [UsedImplicitly]
    internal sealed class AppViewModelCollectionConverterFactory
    {
        private readonly ITelemetryServiceClient _telemetry;
        private readonly IProductIconToImageConverter _iconToImageConverter;
        private readonly IProductUpdater _productUpdater;
        private readonly IColorSchemeSelector _colorSchemeSelector;

        public AppViewModelCollectionConverterFactory(
            ITelemetryServiceClient telemetry,
            IProductIconToImageConverter iconToImageConverter,
            IProductUpdater productUpdater,
            IColorSchemeSelector colorSchemeSelector)
        {
            _telemetry = telemetry;
            _iconToImageConverter = iconToImageConverter;
            _productUpdater = productUpdater;
            _colorSchemeSelector = colorSchemeSelector;
        }

/// <summary>
/// ExportEx on this method registers it with the container as the producer of
/// IAppViewModelCollectionConverter. Each call builds a fresh StateViewModelFactory, so converters
/// created here never share one.
/// </summary>
[ExportEx(typeof(IAppViewModelCollectionConverter))]
        public IAppViewModelCollectionConverter Create()
        {
            var stateViewModelFactory = new StateViewModelFactory(_productUpdater, _telemetry);
            return new AppViewModelCollectionConverter(_iconToImageConverter, stateViewModelFactory, _colorSchemeSelector);
        }
    }
}
