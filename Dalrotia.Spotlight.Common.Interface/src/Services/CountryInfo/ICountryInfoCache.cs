/*
 * Holds a country info set by Update and read back by Get, wrapped in Maybe.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface.Services.CountryInfo
{
	public interface ICountryInfoCache
	{
		Maybe<ICountryInfo> Get();

		void Update(ICountryInfo info);
	}
}
