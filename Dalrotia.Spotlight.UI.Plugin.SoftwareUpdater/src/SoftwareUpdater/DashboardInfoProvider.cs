/*
 * Reports the software updater dashboard as the active one, but only when the bundle verifier says
 * this is a software updater bundle; otherwise GetActive yields no dashboard.
 */
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater
{
    [ExportEx(typeof(IDashboardInfoProvider))]
    internal class DashboardInfoProvider : IDashboardInfoProvider
    {
        private readonly Lazy<bool> _isSoftwareUpdaterBundle;

        public DashboardInfoProvider(IBundleVerifier bundleVerifier)
        {
            // The bundle check runs on the first GetActive call, and its result is reused by every
            // later call.
            _isSoftwareUpdaterBundle = new Lazy<bool>(bundleVerifier.IsSoftwareUpdaterBundle);
        }

        public Maybe<DashboardInfo> GetActive()
        {
            if (!_isSoftwareUpdaterBundle.Value)
                return Maybe<DashboardInfo>.None;

            return new DashboardInfo("SoftwareUpdaterDashboard");
        }
    }
}
