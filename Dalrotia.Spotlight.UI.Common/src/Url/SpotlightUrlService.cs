/*
 * Gets the backend URL for a UrlParams type. The type is mapped to a section through the page
 * lookup, and the backend is asked for that section. Any exception gives None; there is no
 * fallback URL.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Url.Serialization;
using Dalrotia.Functional;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    [ExportEx(typeof(ISpotlightUrlService))]
    internal sealed class SpotlightUrlService : ISpotlightUrlService
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<SpotlightUrlService>();
        private readonly IUrlDeserializer _urlDeserializer = new SpotlightUrlDeserializer();
        private readonly IPageLookup _pageLookup;
        private readonly IBackendUrlService _urlService;

        public SpotlightUrlService(IBackendUrlService urlService, IPageLookup pageLookup)
        {
            _urlService = urlService;
            _pageLookup = pageLookup;
        }

        public async Task<Maybe<Uri>> GetUrlAsync(UrlParams urlParams)
        {
            // Only the type is used here; Source and Params are not sent. Example: GetPrimeVpn
            // gives "plans-vpn", so the request path is
            // /v2/spotlight-urls?filter[section]=plans-vpn.
            var section = _pageLookup.GetPage(urlParams.Type);

            try
            {
                return await _urlService.GetUriAsync($"/v2/spotlight-urls?filter[section]={section}", _urlDeserializer);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error getting spotlight url");
                return Maybe<Uri>.None;
            }
        }
    }
}
