using System.Globalization;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// The region the user's system is set to.
    /// </summary>
    public interface IRegionInfoProvider
    {
        RegionInfo CurrentRegion { get; }
    }
}
