/*
 * Reports the VPN dashboard as the active dashboard only when the bundle verifier says this is a
 * VPN bundle, and no dashboard otherwise.
 */
using System;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Bundle;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn
{
	[ExportEx(typeof(IDashboardInfoProvider))]
	class DashboardInfoProvider : IDashboardInfoProvider
	{
		private readonly Lazy<bool> _isVpnBundle;
		public DashboardInfoProvider(IBundleVerifier bundleVerifier)
		{
			// The bundle check runs once, on the first GetActive call, and that result is reused
			// for every later call.
			_isVpnBundle = new Lazy<bool>(bundleVerifier.IsVpnBundle);
		}
		
		public Maybe<DashboardInfo> GetActive()
		{
			if (!_isVpnBundle.Value)
				return Maybe<DashboardInfo>.None;

			return new DashboardInfo("VpnDashboard").ToMaybe();
		}
	}
}
