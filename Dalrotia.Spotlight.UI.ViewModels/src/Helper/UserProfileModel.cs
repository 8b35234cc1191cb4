/*
 * Wraps the profile service to report profile info, registration state and US compliance status. A
 * user counts as registered when the profile has a non-blank mail address. Registration state is
 * cached in a TaskCompletionSource guarded by _lock. Both IsUserRegisteredAsync and the service's
 * profile-change event write to it through UpdateCache, and callers await its task. ProfileChanged
 * is raised again to this class's subscribers only after the cache has been updated.
 */
using System;
using DryIocAttributes;
using System.Threading;
using System.Threading.Tasks;

using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IUserProfileModel))]
    public class UserProfileModel : IUserProfileModel
    {
        private readonly IProfileServiceClient _profileService;
        private readonly object _lock = new object();
        /// <summary>
        /// Holds the latest registration answer. A completed task cannot be set a second time, so
        /// UpdateCache swaps in a new source instead.
        /// </summary>
        private TaskCompletionSource<Maybe<bool>> _taskCompletionSource = new TaskCompletionSource<Maybe<bool>>();

        public event EventHandler ProfileChanged;

        public UserProfileModel(IProfileServiceClient profileService)
        {
            _profileService = profileService;
            _profileService.ProfileChanged += OnProfileChanged;
        }

        /// <summary>
        /// Returns an empty Maybe when the service response is anything other than Success.
        /// </summary>
        public Maybe<ProfileInfoData> GetProfileInfo()
        {
            return Maybe.Some(_profileService)
                        .Select(service => service.GetProfile())
                        .Where(response => response.Response == EResponse.Success)
                        .Select(response => response.Profile);
        }

        public async Task<Maybe<bool>> IsUserRegisteredAsync(CancellationToken cancellationToken)
        {
            // The profile is read first, and a value is cached if one is found, so the awaited
            // task is usually already complete. If the read fails, the caller gets the earlier
            // cached answer; if there is none yet, it waits for the next profile change.
            IsUserRegistered().MatchSome(isRegistered => UpdateCache(isRegistered));

            Task<Maybe<bool>> registeredTask;
            lock (_lock)
            {
                // The task is read under the lock because UpdateCache may replace the source at
                // the same moment.
                registeredTask = _taskCompletionSource.Task;
            }

            // Cancelling only ends this caller's wait for a pending answer. One that is already
            // set is kept.
            var cancelSource = new TaskCompletionSource<Maybe<bool>>();
            using (cancellationToken.Register(() => cancelSource.TrySetCanceled()))
            {
                // WhenAny completes with whichever task finishes first, and the second await
                // unwraps it. If the token wins, this throws an OperationCanceledException.
                // Disposing the registration afterwards stops a later cancellation from touching
                // cancelSource.
                return await await Task.WhenAny(registeredTask, cancelSource.Task);
            }
        }

        public UsComplianceStatus GetUserUsCompliantStatus()
        {
            // Returns Unknown when there is no profile or its mail address is blank. The text is
            // compared case-insensitively, so "TRUE" gives Compliant. Any other text, null
            // included, gives VerificationPending.
            return GetProfileInfo()
                .Where(IsValidMailAddress)
                .MatchOrDefault(profile =>
                    {
                        if (string.Equals(profile.UsComplianceApproved, "true", StringComparison.OrdinalIgnoreCase))
                        {
                            return UsComplianceStatus.Compliant;
                        }
                        if (string.Equals(profile.UsComplianceApproved, "false", StringComparison.OrdinalIgnoreCase))
                        {
                            return UsComplianceStatus.NotCompliant;
                        }
                        if (string.Equals(profile.UsComplianceApproved, "queued", StringComparison.OrdinalIgnoreCase))
                        {
                            return UsComplianceStatus.VerificationQueued;
                        }
                        return UsComplianceStatus.VerificationPending;
                    },
                    UsComplianceStatus.Unknown);
        }

        private void OnProfileChanged(object sender, EventArgs args)
        {
            // Unlike IsUserRegisteredAsync, this also caches an empty result, so callers that are
            // waiting receive None rather than continuing to wait.
            UpdateCache(IsUserRegistered());

            ProfileChanged?.Invoke(this, args);
        }

        private void UpdateCache(Maybe<bool> isUserRegistered)
        {
            lock (_lock)
            {
                // For example, after one update gives true, the next update to false creates a new
                // source. Tasks that callers already hold keep the value true.
                if (_taskCompletionSource.Task.IsCompleted)
                {
                    _taskCompletionSource = new TaskCompletionSource<Maybe<bool>>();
                }

                _taskCompletionSource.TrySetResult(isUserRegistered);
            }
        }

        private Maybe<bool> IsUserRegistered()
        {
            return GetProfileInfo().Select(IsValidMailAddress);
        }

        private static bool IsValidMailAddress(ProfileInfoData profile)
        {
            return !string.IsNullOrWhiteSpace(profile.MailAddress);
        }
    }
}
