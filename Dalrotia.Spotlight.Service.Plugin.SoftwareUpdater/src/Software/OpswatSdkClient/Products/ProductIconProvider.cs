/*
 * Finds an icon for a detected product by asking the SDK for its components and extracting an icon
 * from the first .exe that yields data. A ProductIcon is always returned. Its BitmapData stays
 * null when the component lookup fails or no executable gives icon data.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Extensions;
using Dalrotia.Spotlight.Common.Utils.Icons;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetComponents;
using DryIocAttributes;
using System;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    [ExportEx(typeof(IProductIconProvider))]
    internal sealed class ProductIconProvider : IProductIconProvider
    {
        private readonly IOpswatCore _opswatCore;
        private readonly IIconExtractor _iconExtractor;

        public ProductIconProvider(IOpswatCore opswatCore, IIconExtractor iconExtractor)
        {
            _opswatCore = opswatCore;
            _iconExtractor = iconExtractor;
        }
        
        public ProductIcon GetIcon(ProductInfo detectedProduct)
        {
            var productIcon = new ProductIcon();
            var line = _opswatCore.GetComponents(detectedProduct.Signature);

            // The query is lazy, so extraction stops at the first executable with data. The
            // extension check ignores case, so "App.EXE" matches.
            productIcon.BitmapData = line.Match(
                componentInfo => componentInfo.Components
                    .Where(component => component.Path.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase))
                    .Select(component => _iconExtractor.GetIcon(component.Path))
                    .FirstOrDefault(data => data.HasValue())
                    .ValueOrDefault(),
                _ => null);

            return productIcon;
        }
    }
}
