/*
 * Maps each UrlType to the page name used as the last path segment of spotlight URLs, and tells
 * whether a type or a URL belongs to the plans pages. Types missing from the table fall back to
 * their lowercased enum name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    [ExportEx(typeof(IPageLookup))]
    internal sealed class PageLookup : IPageLookup
    {
        public string GetPage(UrlType urlType)
        {
            // Example: GetPrimeVpn gives "plans-vpn". UrlType.Oauth is not in the table, so it
            // gives "oauth".
            return Map.GetValueOrDefault(urlType, urlType.ToString().ToLowerInvariant());
        }

        public bool IsPlansUrlType(UrlType urlType)
        {
            return PlansUrlTypes.Contains(urlType);
        }

        public bool IsPlansUrlType(Uri url)
        {
            if (url == null)
                return false;

            // Only the path is compared, so the query string does not matter. Example:
            // ".../en/view/plans-vpn?x=1" matches through GetPrimeVpn, while ".../view/upsell"
            // matches nothing.
            return Map.Any(item => IsPlansUrlType(item.Key) && url.AbsolutePath.EndsWith($"/{item.Value}"));
        }

        /// <summary>
        /// Several types share one page name. For example, GetPrime, GetPro, PlansAvPro and Renewal
        /// all give "plans".
        /// </summary>
        private static readonly IReadOnlyDictionary<UrlType, string> Map = new Dictionary<UrlType, string>
        {
            [UrlType.GetPrime] = "plans",
            [UrlType.GetPro] = "plans",
            [UrlType.GetAntivirus] = "plans-antivirus",
            [UrlType.GetOptimizer] = "plans-optimizer",
            [UrlType.GetPrimeComputerBild] = "plans-avpro-cb",
            [UrlType.GetPrimeVpn] = "plans-vpn",
            [UrlType.SwuUpsell] = "upsell",
            [UrlType.PlansUpsell] = "plans-upsell",
            [UrlType.YearlyUpsell] = "upsell",
            [UrlType.PlansAvPro] = "plans",
            [UrlType.AvProUpsell] = "plans-antivirus",
            [UrlType.AvProIpm] = "plans-antivirus",
            [UrlType.Renewal] = "plans",
            [UrlType.OnboardingUpsell] = "onboarding",
            [UrlType.IdentityAssistantUpsell] = "upsell",
            [UrlType.AppStore] = "store",
            [UrlType.Interstitial] = "interstitial"
        };

        /// <summary>
        /// Being in this set is separate from the page name. PlansAvPro is not listed, yet a URL
        /// ending in "/plans" still counts as a plans URL, because GetPrime shares that name.
        /// </summary>
        private static readonly ISet<UrlType> PlansUrlTypes = new HashSet<UrlType>
        {
            UrlType.GetPrime,
            UrlType.GetPro,
            UrlType.GetAntivirus,
            UrlType.GetOptimizer,
            UrlType.GetPrimeComputerBild,
            UrlType.GetPrimeVpn,
            UrlType.PlansUpsell,
            UrlType.AvProUpsell,
            UrlType.Renewal,
            UrlType.Interstitial
        };
    }
}
