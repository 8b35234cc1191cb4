/*
 * Turns a sequence of ExtendedProduct objects into an AppViewModelCollection, handing every
 * AppViewModel the same three shared services held by this converter.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using JetBrains.Annotations;
using System.Linq;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
  internal sealed class AppViewModelCollectionConverter : IAppViewModelCollectionConverter
  {
    private readonly IProductIconToImageConverter _productIconToImageConverter;
    private readonly IStateViewModelFactory _stateFactory;
    private readonly IColorSchemeSelector _colorSchemeSelector;

    public AppViewModelCollectionConverter(
      [NotNull] IProductIconToImageConverter productIconToImageConverter,
      [NotNull] IStateViewModelFactory stateFactory,
      [NotNull] IColorSchemeSelector colorSchemeSelector)
    {
      _productIconToImageConverter = productIconToImageConverter;
      _stateFactory = stateFactory;
      _colorSchemeSelector = colorSchemeSelector;
    }

    public AppViewModelCollection Convert(IEnumerable<ExtendedProduct> products)
    {
      // A null sequence yields an empty collection instead of an exception.
      if (products == null)
      {
        return new AppViewModelCollection();
      }

      return new AppViewModelCollection(
        products
          .NonNull()
          .Select(Convert)
      );
    }

    private AppViewModel Convert([NotNull] ExtendedProduct product)
    {
      return new AppViewModel(_stateFactory, _productIconToImageConverter, _colorSchemeSelector, product);
    }
  }
}
