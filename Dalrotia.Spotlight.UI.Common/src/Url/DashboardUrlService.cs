/*
 * Gets the dashboard URL for a section from the backend, using the shared backend URL service with
 * a dashboard deserializer. If the request or the parsing throws, it builds a default URL from the
 * backend domain and the current UI language instead.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Configuration;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Url.Serialization;
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    [ExportEx(typeof(IDashboardUrlService))]
    internal sealed class DashboardUrlService : IDashboardUrlService
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<DashboardUrlService>();
        private readonly IDomainProvider _domainProvider;
        private readonly IUrlDeserializer _urlDeserializer;
        private readonly IBackendUrlService _urlService;

        public DashboardUrlService(IBackendUrlService urlService, IDomainProvider domainProvider)
        {
            _urlService = urlService;
            _domainProvider = domainProvider;
            _urlDeserializer = new DashboardUrlDeserializer();
        }

        public async Task<Maybe<Uri>> GetDashboardUrlAsync(string section)
        {
            try
            {
                // The section goes into the filter query unchanged. A None result (an invalid URL)
                // is returned as it is. Only exceptions reach the fallback below.
                return await _urlService.GetUriAsync($"/v2/dashboard-urls/?filter[section]={section}", _urlDeserializer);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error getting dashboard url, falling back to default url");
                
                var language = TranslationManager.Instance.CurrentLanguage.TwoLetterISOLanguageName
                    .ToLowerInvariant();
                var url = new Uri($"https://{_domainProvider.BackendDomain}/{language}{section}");
                return Maybe<Uri>.Some(url);
            }
        }
    }
}
