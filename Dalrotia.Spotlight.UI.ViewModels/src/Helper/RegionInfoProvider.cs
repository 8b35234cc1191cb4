using System.Globalization;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// Reads the region of the Windows user settings each time it is asked.
    /// </summary>
    [ExportEx(typeof(IRegionInfoProvider))]
    public class RegionInfoProvider : IRegionInfoProvider
    {
        public RegionInfo CurrentRegion => RegionInfo.CurrentRegion;
    }
}
