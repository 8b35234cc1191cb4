/*
 * Property bag describing a product by group, display name, identifier string, icon and version;
 * the driver Product extends it.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts
{
    public class BaseProduct
    {
        public ProductGroups Group { get; set; }
        public string DisplayName { get; set; }
        public string Guid { get; set; }
        public string DisplayIcon { get; set; }

        public string DisplayVersion { get; set; }
    }
}
