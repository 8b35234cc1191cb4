using System;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Lansazo;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard
{
    // Note: The experiments could be any type of experiment that has IsActive property. It is more about experiment
    // behavior changing the default dashboard. Conceptually not a best practice but could be considered acceptable here.
    [ExportEx(typeof(IDefaultDashboardInfoProvider))]
    internal class DefaultDashboardInfoProvider : IDefaultDashboardInfoProvider
    {
        private readonly ILansazoSmartScanExperiment _lansazoSmartScanExperiment;

        public DefaultDashboardInfoProvider(ILansazoSmartScanExperiment lansazoSmartScanExperiment)
        {
            _lansazoSmartScanExperiment = lansazoSmartScanExperiment;
        }

        /// <summary>
        /// The experiment flag is read on every call. While it is active the Lansazo dashboard is
        /// the default; otherwise SmartScanDashboard is.
        /// </summary>
        public DashboardInfo GetDefault()
        {
            return new DashboardInfo(_lansazoSmartScanExperiment.IsActive ? "LansazoSmartScanDashboard" : "SmartScanDashboard");
        }

        /// <summary>
        /// The smart scan dashboard of the Status category, picked like GetDefault.
        /// </summary>
        [ExportEx(typeof(ISmartScanDashboard))]
        public ISmartScanDashboard GetSmartScanDashboard(Lazy<SmartScanDashboardViewModel> smartScanDashboard,
            Lazy<LansazoSmartScanDashboardViewModel> lansazoSmartScanDashboard) =>
            _lansazoSmartScanExperiment.IsActive ? lansazoSmartScanDashboard.Value : smartScanDashboard.Value;
    }
}
