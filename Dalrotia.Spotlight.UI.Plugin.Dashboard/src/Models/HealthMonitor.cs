/*
 * Builds the dashboard's combined health status from protection, update and license-activation
 * data. Feed creates a fresh pipeline on every read. Each pipeline merges change events from the
 * service clients, a query every 30 seconds and a query at subscription, then combines the latest
 * of each with the license flag. All pipelines share the subject that holds this flag. A failed
 * activation sets it to true when the profile has no mail address, and a status reset or a
 * registration start sets it back to false. Status queries run on thread-pool threads, and any
 * non-success response becomes none.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
	[ExportEx(typeof(IHealthMonitor))]
	public sealed class HealthMonitor : IHealthMonitor, IDisposable
	{
		private readonly TimeSpan _refreshStatusInterval = TimeSpan.FromSeconds(30);

		private readonly IAntivirusUpdaterServiceClient _updateStatusClient;
		private readonly IProtectionStatusServiceClient _protectionStatusClient;
		private readonly ILoginStatusServiceClient _licenseStatusClient;
		private readonly IUserRegistrationFlow _registrationFlow;
		private readonly IProfileServiceClient _profileService;
		private readonly ITaskRunner _taskRunner;

		/// <summary>
		/// Starts at false, and a behavior subject replays its current value, so a new subscriber
		/// gets the flag at once.
		/// </summary>
		private readonly BehaviorSubject<bool> _licenseActivationFailed;
		private readonly IObservable<Maybe<AntivirusOverallStatus>> _protectionStatusQuery;
		private readonly IObservable<Maybe<AntivirusOverallStatus>> _protectionStatusQueryForceRefresh;
		private readonly IObservable<Maybe<AntivirusUpdateStatus>> _updateStatusQuery;

		public HealthMonitor(
			IAntivirusUpdaterServiceClient updateClient,
			IProtectionStatusServiceClient protectionStatusClient,
			ILoginStatusServiceClient licenseStatusClient,
			IUserRegistrationFlow registrationFlow,
			IProfileServiceClient profileService,
			ITaskRunner taskRunner)
		{
			_updateStatusClient = updateClient;
			_protectionStatusClient = protectionStatusClient;
			_licenseStatusClient = licenseStatusClient;
			_registrationFlow = registrationFlow;
			_profileService = profileService;
			_taskRunner = taskRunner;

			_licenseActivationFailed = new BehaviorSubject<bool>(false);
			_licenseStatusClient.LicenseActivationFailed += OnLicenseActivationFailed;
			_licenseStatusClient.LicenseActivationStatusReset += (s, e) => _licenseActivationFailed.OnNext(false);

			// FromAsync is cold: each subscription runs a new query, so every timer tick and every
			// pipeline can reuse these fields.
			_protectionStatusQuery = Observable.FromAsync(() => GetProtectionStatus());
			_protectionStatusQueryForceRefresh = Observable.FromAsync(() => GetProtectionStatus(forceRefresh: true));
			_updateStatusQuery = Observable.FromAsync(GetUpdateStatus);

			_registrationFlow.Started += RegistrationFlowStarted;
		}

		/// <summary>
		/// Each read returns a new, independent pipeline with its own timers and queries.
		/// </summary>
		public IObservable<CombinedStatus> Feed => CreateFeed();

		public void Dispose()
		{
			_licenseActivationFailed?.Dispose();
			_registrationFlow.Started -= RegistrationFlowStarted;
		}

		private void RegistrationFlowStarted(object sender, UserRegistrationFlowStartedEventArgs e)
		{
			_licenseActivationFailed.OnNext(false);
		}

		private IObservable<CombinedStatus> CreateFeed()
		{
			// Protection status
			var protectionChangeEvents =
				Observable.FromEventPattern<ProtectionStatusChangedEventArgs>(_protectionStatusClient, "ProtectionStatusChanged")
					.Select(x => x.EventArgs.Status);

			// Every 30 seconds the query observable is subscribed again. Concat runs these queries
			// one after another, so a slow query delays the next one instead of overlapping it.
			// The first tick comes only after 30 seconds.
			var protectionCheckFeed = Observable
				.Interval(_refreshStatusInterval)
				.Select(x => _protectionStatusQuery)
				.Concat();

			var protectionStatusFeed = protectionChangeEvents
				.Merge(protectionCheckFeed)
				.Merge(_protectionStatusQueryForceRefresh)
				.StartWith(Maybe<AntivirusOverallStatus>.None);

			// Update status
			var updateStatusEvents =
				Observable.FromEventPattern<AntivirusUpdaterStatusNotificationArgs>(_updateStatusClient, "UpdateStatusChanged")
					.Select(x => Maybe.Some(x.EventArgs.Status));

			var updateCheckFeed = Observable
				.Interval(_refreshStatusInterval)
				.Select(x => _updateStatusQuery)
				.Concat();

			var updateStatusFeed = updateStatusEvents
				.Merge(updateCheckFeed)
				.Merge(_updateStatusQuery)
				.StartWith(Maybe<AntivirusUpdateStatus>.None);

			// License status
			return protectionStatusFeed.CombineLatest(
				updateStatusFeed,
				_licenseActivationFailed,
				(protection, update, license) => new CombinedStatus(protection, update, license));
		}

		private async Task<Maybe<AntivirusOverallStatus>> GetProtectionStatus(bool forceRefresh = false)
		{
			var args = new GetProtectionStatusArgs { ForceRefresh = forceRefresh };
			var response = await _taskRunner.RunOnThreadPoolThread(() => _protectionStatusClient.GetProtectionStatus(args));
			return response.Response == EResponse.SUCCESS ? response.AntivirusStatus : Maybe<AntivirusOverallStatus>.None;
		}

		private async Task<Maybe<AntivirusUpdateStatus>> GetUpdateStatus()
		{
			var response = await _taskRunner.RunOnThreadPoolThread(() => _updateStatusClient.GetUpdateStatus());
			return response.Response == EResponse.SUCCESS ? response.UpdateStatus : Maybe<AntivirusUpdateStatus>.None;
		}

		/// <summary>
		/// The profile is fetched synchronously on the thread that raised the event. A failed
		/// profile request leaves the flag as it is; only a blank or whitespace mail address sets
		/// it to true.
		/// </summary>
		private void OnLicenseActivationFailed(object sender, EventArgs args)
		{
			var response = _profileService.GetProfile();
			if (response.Response != EResponse.SUCCESS)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(response.Profile.MailAddress))
			{
				_licenseActivationFailed.OnNext(true);
			}
		}
	}
}
