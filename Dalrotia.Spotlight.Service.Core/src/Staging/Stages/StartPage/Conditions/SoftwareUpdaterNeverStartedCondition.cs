/*
 * Holds when the software updater has never scanned, but it checks this only for a software
 * updater bundle; any other bundle passes at once.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
	[Export(typeof(ISoftwareUpdaterNeverStartedCondition))]
	internal sealed class SoftwareUpdaterNeverStartedCondition : ISoftwareUpdaterNeverStartedCondition
	{
		private const string LastScanDateTimeUtc = "LastScanDateTimeUtc";

		private readonly ISettingsFactory _settingsFactory;

		private readonly IBundleVerifier _bundleVerifier;

		public SoftwareUpdaterNeverStartedCondition(ISettingsFactory settingsFactory, IBundleVerifier bundleVerifier)
		{
			_settingsFactory = settingsFactory;
			_bundleVerifier = bundleVerifier;
		}

		public bool IsMet()
		{
			// For other bundles, the user settings are never read.
			if (_bundleVerifier.IsSoftwareUpdaterBundle())
			{
				// Select maps a present user's settings to whether LastScanDateTimeUtc is absent,
				// and ValueOr(true) makes a missing user count as never started.
				return _settingsFactory.GetCurrentActiveUser().Select((ISettings settings) => 
					!settings.Read<DateTime?>(SettingsSections.SoftwareUpdater, LastScanDateTimeUtc, null).HasValue).ValueOr(true);
			}
			return true;
		}
	}
}
