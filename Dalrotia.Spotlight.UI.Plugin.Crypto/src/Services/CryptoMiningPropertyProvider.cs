using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto.Services
{
	/// <summary>
	/// Supplies the visibility of the mining menu entry under the "CryptoAvailable" key.
	/// </summary>
	[ExportEx("CryptoAvailable", typeof(IRuntimePropertyProvider))]
	public class CryptoMiningPropertyProvider : IRuntimePropertyProvider
	{
		private readonly ICryptoMinerServiceClient _cryptoMinerService;
		private readonly IFeatureSet _featureSet;
		private readonly IProductFeatureSet _productFeatureSet;
		private readonly IRegionInfoProvider _regionInfoProvider;

		/// <summary>
		/// Lower-case ISO two-letter codes, compared after lower-casing the current region.
		/// </summary>
		private static readonly string[] SupportedRegions = { "us", "gb", "ca" };
		private readonly ILogger _logger = LoggerFactory.GetLogger<CryptoMiningPropertyProvider>();

		public IReactiveProperty<bool> IsItemVisible { get; }

		public IReactiveProperty<bool> IsBadgeVisible { get; } = new UpdatableObservableProperty<bool>(true);

		public CryptoMiningPropertyProvider(
			ICryptoMinerServiceClientFactory serviceFactory,
			IFeatureSet featureSet,
			IProductFeatureSet productFeatureSet, // normaly this should be a another provider
			IUserProfileModel userProfileModel,
			IRegionInfoProvider regionInfoProvider,
			IDownloadSource downloadSource,
			[ImportEx("UiScheduler")] IScheduler uiScheduler)
		{
			_cryptoMinerService = serviceFactory.GetService;
			_featureSet = featureSet;
			_productFeatureSet = productFeatureSet;
			_regionInfoProvider = regionInfoProvider;
			_productFeatureSet = productFeatureSet;

			var serviceInitializedObservable = Observable
				.FromEventPattern(_cryptoMinerService, nameof(ICryptoMinerServiceClient.ServiceInitialized))
				.ObserveOn(uiScheduler).Select(_ => Unit.Default);

			var profileChangedObservable = Observable
				.FromEventPattern(userProfileModel, nameof(IUserProfileModel.ProfileChanged))
				.ObserveOn(uiScheduler).Select(_ => Unit.Default);

			// Recomputed at startup, when the service reports initialization, and on every profile
			// change; stays false until the first evaluation.
			IsItemVisible = new ReactiveProperty<bool>(
				Observable
					.Merge(serviceInitializedObservable, profileChangedObservable)
					.StartWith(Unit.Default)
					.ObserveOn(uiScheduler)
					.Select(_ =>
					{
						// Every condition must hold; beta downloads skip only the region check.
						if (IsRegisteredOrNotRemovingActivated() &&
							IsFeatureEnabled() &&
							IsFeatureAvailable() &&
							IsFeatureSupported() &&
							(IsSupportedRegion() || downloadSource.IsBeta))
						{
							// IsBadgeVisible starts true and nothing here sets it false, so this
							// returns true unless that value is changed elsewhere.
							return IsBadgeVisible.Value || IsUnregisteredUsersFlowEnabled(); // this is a workaround, because it can't fire an update on visibility changed
						}

						return false;
					}),
				false);
		}

		public bool IsSelectable()
		{
			return true;
		}

		/// <summary>
		/// Checks the feature flag only; service-side availability is checked separately.
		/// </summary>
		private bool IsFeatureEnabled()
		{
			return _featureSet.IsAvailable(Feature.CryptoMiner);
		}

		private bool IsFeatureAvailable()
		{
			var response = _cryptoMinerService.IsAvailable();
			var isSupported = response.Response == EResponse.Success && response.Data;
			_logger.Information("IsFeatureAvailable: {IsSupported}", isSupported);
			return isSupported;
		}

		private bool IsFeatureSupported()
		{
			var response = _cryptoMinerService.IsSupported();
			var isSupported = response.Response == EResponse.Success && response.Data;
			_logger.Information("IsFeatureSupported: {IsSupported}", isSupported);
			return isSupported;
		}

		/// <summary>
		/// An emulation mode setting, when it carries either region flag, overrides the real
		/// region, and SupportedRegion wins when both are set.
		/// </summary>
		private bool IsSupportedRegion()
		{
			var response = _cryptoMinerService.GetEmulationModes();
			if (response.Response == EResponse.Success)
			{
				if (response.Data.HasFlag(EmulationModes.SupportedRegion))
				{
					return true;
				}

				if (response.Data.HasFlag(EmulationModes.UnsupportedRegion))
				{
					return false;
				}
			}

			var twoLetterISORegionName = _regionInfoProvider.CurrentRegion.TwoLetterISORegionName.ToLower();
			var isSupported = SupportedRegions.Contains(twoLetterISORegionName);
			_logger.Information("IsSupportedRegion: {IsSupported} ({Region})", isSupported, twoLetterISORegionName);
			return isSupported;
		}
		
		private bool IsUnregisteredUsersFlowEnabled()
		{
			return _productFeatureSet.Contains("IntegratedCryptoUnregisteredUsersFlow");
		}

		/// <summary>
		/// The entry is hidden only when removing is activated and the device is not registered; a
		/// failed response counts as false for each check.
		/// </summary>
		private bool IsRegisteredOrNotRemovingActivated()
		{
			var response = _cryptoMinerService.IsRemovingActivated();
			var isRemoving = response.Response == EResponse.Success && response.Data;
			_logger.Debug("IsRemovingActivated: {IsRemoving}", isRemoving);

			response = _cryptoMinerService.IsRegistered();
			var isRegistered = response.Response == EResponse.Success && response.Data;
			_logger.Debug("IsRegistered: {IsRegistered}", isRegistered);

			return isRegistered || !isRemoving;
		}
	}
}
