/*
 * Contract for building UrlParams for purchase, onboarding and app store pages; every optional
 * argument defaults to null or false.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Url
{
    public interface IUrlParamsFactory
    {
        UrlParams CreatePurchaseUrlParams(
            UrlSource source,
            string module = null,
            IReadOnlyDictionary<string, string> additionalParameters = null);

        UrlParams CreateOnboardingUrlParams(
            IReadOnlyDictionary<string, string> additionalParameters = null);

        UrlParams CreateAppStoreUrlParams(bool noCache = false);
    }
}
