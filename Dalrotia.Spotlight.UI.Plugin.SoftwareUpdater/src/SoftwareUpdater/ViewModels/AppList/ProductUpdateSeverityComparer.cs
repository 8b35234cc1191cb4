/*
 * Ranks update severities with Default always lowest and every other pair in reverse of the enum's
 * underlying-value order. So of two values that are not Default, the one with the larger
 * underlying value compares as smaller. AppViewModelComparer negates this whole order.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
    public class ProductUpdateSeverityComparer : Comparer<ProductUpdateSeverity>
    {
        private ProductUpdateSeverityComparer()
        {
        }

        public static ProductUpdateSeverityComparer Instance { get; } = new ProductUpdateSeverityComparer();

        public override int Compare(ProductUpdateSeverity x, ProductUpdateSeverity y)
        {
            if (x == y)
            {
                return 0;
            }
            else if (x == ProductUpdateSeverity.Default)
            {
                return -1;
            }
            else if (y == ProductUpdateSeverity.Default)
            {
                return 1;
            }

            return -Comparer<ProductUpdateSeverity>.Default.Compare(x, y);
        }
    }
}
