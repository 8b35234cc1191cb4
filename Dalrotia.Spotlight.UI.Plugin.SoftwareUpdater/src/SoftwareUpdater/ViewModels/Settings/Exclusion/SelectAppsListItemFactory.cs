/*
 * Builds a selectable item for the exclusion picker from a CachedProduct, copying its id and name
 * and converting its icon to an image; it is registered as ISelectAppsListItemFactory.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters;
using DryIocAttributes;
using JetBrains.Annotations;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.Settings.Exclusion
{
  [ExportEx(typeof(ISelectAppsListItemFactory))]
  public class SelectAppsListItemFactory : ISelectAppsListItemFactory
  {
    private readonly IProductIconToImageConverter _converter;

    public SelectAppsListItemFactory(IProductIconToImageConverter converter)
    {
      _converter = converter;
    }

    public SelectAppsListItem Create([NotNull] CachedProduct product)
    {
      return new SelectAppsListItem
      {
        Id = product.Id,
        Name = product.Name,
        Icon = _converter.Convert(product.Icon)
      };
    }
  }
}
