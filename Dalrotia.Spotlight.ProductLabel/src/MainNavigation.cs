/*
 * Chooses the dashboard view for the main navigation from the dashboard info providers injected by
 * the container, and falls back to the default provider when none reports an active dashboard. The
 * provider list is copied once at construction and queried again on every read of
 * DashboardViewKey.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using DryIocAttributes;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IMainNavigation))]
    public class MainNavigation : IMainNavigation
    {
        private readonly ICollection<IDashboardInfoProvider> _dashboardInfoProviders;
        private readonly IDefaultDashboardInfoProvider _defaultDashboardInfoProvider;

        public MainNavigation(
            IEnumerable<IDashboardInfoProvider> dashboardInfoProviders,
            IDefaultDashboardInfoProvider defaultDashboardInfoProvider)
        {
            // ToArray materialises the injected sequence once, so each DashboardViewKey read walks
            // the same providers in the same order without enumerating the container's sequence
            // again.
            _dashboardInfoProviders = dashboardInfoProviders.ToArray();
            _defaultDashboardInfoProvider = defaultDashboardInfoProvider;
        }

        public bool LeftNavigationSeparator => false;

        /// <summary>
        /// The first provider with an active dashboard decides; with none, the default dashboard
        /// is shown.
        /// </summary>
        public string DashboardViewKey =>
            _dashboardInfoProviders.Select(provider => provider.GetActive())
                                   .FirstOrDefault(info => info.HasValue())
                                   .ValueOr(() => _defaultDashboardInfoProvider.GetDefault())
                                   .ViewKey;

        /// <summary>
        /// Accepts every requested view unchanged, so no view switch is redirected.
        /// </summary>
        public string OnChangingView(string viewKey)
        {
            return viewKey;
        }
    }
}
