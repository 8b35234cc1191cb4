/*
 * Reports whether the user profile is registered and raises StatusChanged whenever the profile
 * provider emits a new profile.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    [ExportEx(typeof(IUserProfileStatusProvider))]
    internal class UserProfileStatusProvider : IUserProfileStatusProvider, IDisposable
    {
        private readonly IProfileProvider _profileProvider;
        private readonly IDisposable _subscription;

        public UserProfileStatusProvider(IProfileProvider profileProvider)
        {
            _profileProvider = profileProvider;
            // The subscription skips the current profile value, so StatusChanged fires only for
            // later profile changes. The handle is kept so Dispose can end it.
            _subscription = _profileProvider.Profile.SkipCurrentValue().Subscribe(_ => StatusChanged?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler StatusChanged;

        public UserProfileStatus GetStatus()
        {
            // An absent registration value is reported as NotRegistered.
            return _profileProvider.IsUserRegistered().Select(ConvertToStatus).ValueOr(UserProfileStatus.NotRegistered);
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }

        private static UserProfileStatus ConvertToStatus(bool isRegistered)
        {
            return isRegistered ? UserProfileStatus.Registered : UserProfileStatus.NotRegistered;
        }
    }
}
