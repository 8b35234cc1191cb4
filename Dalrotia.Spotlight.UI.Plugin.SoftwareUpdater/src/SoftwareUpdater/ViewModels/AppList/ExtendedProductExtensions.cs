/*
 * Picks the version text shown for a product. It returns empty for a null product or the Unknown
 * state, the installed display version when UpToDate, and the available display version for any
 * other state. Either version may be null when its version object is missing.
 */
using JetBrains.Annotations;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
    internal static class ExtendedProductExtensions
    {
        [CanBeNull]
        public static string GetLatestAvailableVersionString(this ExtendedProduct product)
        {
            if (product == null || product.State == AppWorkflowState.Unknown)
            {
                return string.Empty;
            }

            return product.State != AppWorkflowState.UpToDate ?
                product.AvailableProductVersion?.DisplayVersion :
                product.ProductVersion?.DisplayVersion;
        }
    }
}
