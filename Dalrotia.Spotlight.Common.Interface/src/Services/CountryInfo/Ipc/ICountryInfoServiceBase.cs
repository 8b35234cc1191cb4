/*
 * A single call that returns country info wrapped in a GetCountryInfoResponse.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.CountryInfo.Ipc
{
	public interface ICountryInfoServiceBase
	{
		GetCountryInfoResponse GetCountryInfo();
	}
}
