/*
 * Exposes the current country info as an IReactiveProperty of Maybe<ICountryInfo>, a feed rather
 * than a one-off call.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Common.Interface.Services.CountryInfo
{
	public interface ICountryInfoProvider
	{
		IReactiveProperty<Maybe<ICountryInfo>> CurrentCountryInfoFeed { get; }
	}
}
