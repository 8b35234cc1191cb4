/*
 * Read-only view of a country: its System.Globalization RegionInfo plus an embargo flag.
 */
using System.Globalization;

namespace Dalrotia.Spotlight.Common.Interface.Services.CountryInfo
{
	public interface ICountryInfo
	{
		bool IsUnderEmbargo { get; }
		RegionInfo Region { get; }
	}
}
