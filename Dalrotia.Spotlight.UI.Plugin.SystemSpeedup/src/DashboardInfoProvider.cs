/*
 * Reports the speedup dashboard as the active dashboard only when the installed bundle is a
 * speedup bundle, and no dashboard otherwise.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup
{
    [ExportEx(typeof(IDashboardInfoProvider))]
    public sealed class DashboardInfoProvider : IDashboardInfoProvider
    {
        /// <summary>
        /// The bundle check runs once, on the first GetActive call, and every later call reuses its
        /// result.
        /// </summary>
        private readonly Lazy<bool> _isSpeedupBundle;

        public DashboardInfoProvider(IBundleVerifier bundleVerifier)
        {
            _isSpeedupBundle = new Lazy<bool>(bundleVerifier.IsSpeedupBundle);
        }

        public Maybe<DashboardInfo> GetActive()
        {
            if (!_isSpeedupBundle.Value)
            {
                return Maybe<DashboardInfo>.None;
            }

            // The DashboardInfo is returned directly as a Maybe through its implicit conversion.
            return new DashboardInfo("SpeedupDashboard");
        }
    }
}
