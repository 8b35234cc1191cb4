/*
 * Converts a product icon's bitmap bytes into an ImageSource and falls back to a default app icon
 * when conversion yields no value. The default is loaded from a path supplied by the image path
 * provider and is reloaded each time the colour scheme changes, so the fallback follows the active
 * scheme.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.Converters;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using DryIocAttributes;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters
{
    [ExportEx(typeof(IProductIconToImageConverter))]
    public class ProductIconToImageConverter : IProductIconToImageConverter
    {
        private ImageSource _defaultIcon;

        public ProductIconToImageConverter(IImagePathProvider imagePathProvider, IColorSchemeSelector colorSchemeSelector)
        {
            _defaultIcon = GetDefaultIcon(imagePathProvider);

            // Replaces the cached default on each scheme change. Images already returned keep the
            // previous default.
            colorSchemeSelector.ColorSchemeChanged += (sender, args) =>
            {
                _defaultIcon = GetDefaultIcon(imagePathProvider);
            };
        }

        public ImageSource Convert(ProductIcon productIcon)
        {
            // ValueOr returns the current default icon whenever BytesToImageSourceConverter
            // reports no value for the bytes.
            return BytesToImageSourceConverter.Convert(productIcon.BitmapData).ValueOr(_defaultIcon);
        }

        private static ImageSource GetDefaultIcon(IImagePathProvider imagePathProvider)
        {
            return new BitmapImage(new Uri(imagePathProvider.GetImagePath("imgSwuDefaultAppIcon")));
        }
    }
}
