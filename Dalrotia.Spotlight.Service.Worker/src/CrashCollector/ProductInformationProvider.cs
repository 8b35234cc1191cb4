/*
 * Default company-name provider that returns the fixed ProductDefinitions.CompanyName value and is
 * registered with the container as IProductInformationProvider.
 */
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    [ExportEx(typeof(IProductInformationProvider))]
    internal class ProductInformationProvider : IProductInformationProvider
    {
        public string GetCompanyName()
        {
            return ProductDefinitions.CompanyName;
        }
    }
}
