/*
 * Opens web pages in the user's default browser, either the plans page, the registration page or
 * any URI passed in. The plans page URL comes from the Spotlight URL service and is then rewritten
 * by AppendAdditionalParameters. The registration URL comes from the dashboard service. Both then
 * go through Open. When either service returns no value, nothing is opened and no error is raised.
 * Every Open call first tells the ACP action executor to keep its connection open and only then
 * starts the browser.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IExternalBrowserOpenHelper))]
    public class ExternalBrowserOpenHelper: IExternalBrowserOpenHelper, IBrowserPaymentUrlOpener
    {
        private readonly IAcpActionExecutor _acpActionExecutor;
        private readonly IDashboardUrlService _dashboardUrlService;
        private readonly ISpotlightUrlService _spotlightUrlService;
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
        private readonly IPlansPageExperimentGroupsInfoProvider _plansPageExperimentGroupsInfoProvider;

        public ExternalBrowserOpenHelper(IAcpActionExecutor acpActionExecutor,
            IDashboardUrlService dashboardUrlService,
            ISpotlightUrlService spotlightUrlService,
            IDefaultBrowserLauncher defaultBrowserLauncher,
            IPlansPageExperimentGroupsInfoProvider plansPageExperimentGroupsInfoProvider)
        {
            _acpActionExecutor = acpActionExecutor;
            _dashboardUrlService = dashboardUrlService;
            _spotlightUrlService = spotlightUrlService;
            _defaultBrowserLauncher = defaultBrowserLauncher;
            _plansPageExperimentGroupsInfoProvider = plansPageExperimentGroupsInfoProvider;
        }

        /// <summary>
        /// The URL service result is optional: Select rewrites the query only when a URI is
        /// present, and MatchSome opens it only in that case.
        /// </summary>
        public async Task OpenPlansPageAsync(UrlParams urlParams)
        {
            (await _spotlightUrlService.GetUrlAsync(urlParams))
                .Select(uri => AppendAdditionalParameters(uri, urlParams.Type))
                .MatchSome(uri => Open(uri));
        }

        public async Task OpenRegisterPageAsync()
        {
            (await _dashboardUrlService.GetDashboardUrlAsync("/auth/register"))
                .MatchSome(uri => Open(uri));
        }

        /// <summary>
        /// Returns whatever the browser launcher reports; the keep-open call always comes first,
        /// even when the launch then fails.
        /// </summary>
        public bool Open(Uri uri)
        {
            _acpActionExecutor.KeepConnectionOpen();
            return _defaultBrowserLauncher.Open(uri);
        }

        /// <summary>
        /// Same as the other overload, except that the session id is passed on to the launcher.
        /// </summary>
        public bool Open(Uri uri, uint sessionId)
        {
            _acpActionExecutor.KeepConnectionOpen();
            return _defaultBrowserLauncher.Open(uri, sessionId);
        }

        /// <summary>
        /// Any exception while parsing or rebuilding the URI is swallowed, and the unchanged input
        /// URI is returned, so the plans page still opens without the extra parameters.
        /// </summary>
        private Uri AppendAdditionalParameters(Uri url, UrlType urlType)
        {
            try
            {
                var uriBuilder = new UriBuilder(url);
                var query = HttpUtility.ParseQueryString(uriBuilder.Query);
                // The indexer replaces an existing value of this key instead of adding a second
                // one, so the URL never carries it twice.
                query["x-showconfibtn"] = "thankyoutext";

                if (_plansPageExperimentGroupsInfoProvider.ShouldAddExperimentsGroupsInfo(urlType))
                {
                    _plansPageExperimentGroupsInfoProvider
                        .BuildExperimentGroupsInfo()
                        .MatchSome(result => query["experiment_groups"] = result);
                }

                // The collection returned by HttpUtility.ParseQueryString URL-encodes its values
                // in ToString, so the experiment-groups text needs no escaping of its own.
                uriBuilder.Query = query.ToString();
                return uriBuilder.Uri;
            }
            catch
            {
                return url;
            }
        }
    }
}
