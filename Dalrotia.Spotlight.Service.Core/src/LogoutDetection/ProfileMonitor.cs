/*
 * Keeps the login-to-reactivate state model in step with the user's registration and login state,
 * but only on devices whose experiment id and group match the values in
 * IsPartOfIncidentExperiment. Start merges three inputs into one check: emissions of the profile
 * stream after SkipCurrentValue, DeviceChanged events, and a single initial tick. Each check that
 * passes the device filter asks whether the user is registered. A registered user completes the
 * flow, an unregistered one marks it affected, and an unknown result changes nothing. Separate
 * subscriptions mark the state affected on logout and reset it on login. Stop and Dispose tear
 * these subscriptions down.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.LogoutDetection
{
    [ExportEx(typeof(IManagedService))]
    internal sealed class ProfileMonitor : IStartStoppable
    {
        private readonly IDeviceProvider _deviceProvider;
        private readonly IProfileProvider _profileProvider;
        private readonly IStateModel _stateModel;
        /// <summary>
        /// Assigning to a SerialDisposable disposes the subscriptions it held before, so calling
        /// Start twice replaces the old set rather than stacking a second one.
        /// </summary>
        private readonly SerialDisposable _subscriptions = new SerialDisposable();

        public ProfileMonitor(IDeviceProvider deviceProvider, IProfileProvider profileProvider, IStateModel stateModel)
        {
            _deviceProvider = deviceProvider;
            _profileProvider = profileProvider;
            _stateModel = stateModel;
        }

        public void Start()
        {
            var changeSubscription = _profileProvider.Profile
                .SkipCurrentValue()
                .Select(_ => Unit.Default)
                .Merge(Observable.FromEventPattern<EventArgs>(_deviceProvider, nameof(IDeviceProvider.DeviceChanged)).Select(_ => Unit.Default))
                .StartWith(Unit.Default)
                .Where(_ => IsDeviceAssigned())
                .Select(_ => _profileProvider.IsUserRegistered())
                .Subscribe(x => x.MatchSome(isRegistered =>
                {
                    if (isRegistered)
                    {
                        _stateModel.CompleteFlow();
                    }
                    else
                    {
                        _stateModel.SetAsAffected();
                    }
                }));

            // The logout and login handlers run on every matching transition, regardless of the
            // experiment check, and read LoginStateChanges through two independent subscriptions.
            var logoutSubscription = _profileProvider.LoginStateChanges
                .Where(state => state == LoginStateChange.LoggedOut)
                .Subscribe(_ => _stateModel.SetAsAffected());

            var loginSubscription = _profileProvider.LoginStateChanges
                .Where(state => state == LoginStateChange.LoggedIn)
                .Subscribe(_ => _stateModel.ResetFlow());

            _subscriptions.Disposable = new CompositeDisposable(changeSubscription, logoutSubscription, loginSubscription);
        }

        public void Stop()
        {
            // Setting null disposes the current composite, so all three subscriptions stop, while
            // the SerialDisposable stays usable for a later Start.
            _subscriptions.Disposable = null;
        }

        public void Dispose() => _subscriptions.Dispose();

        /// <summary>
        /// With no device, the mapped Maybe is empty and ValueOrDefault returns bool's default,
        /// false, so every check is filtered out.
        /// </summary>
        private bool IsDeviceAssigned() => _deviceProvider.GetDevice().Select(IsPartOfIncidentExperiment).ValueOrDefault();

        private static bool IsPartOfIncidentExperiment(Acp.Messages.JsonApi.Resource<Acp.Resources.ConnectServices.Device> resource)
        {
            var others = resource.Attributes.Others;
            // The null-conditional calls combined with "== true" turn a missing id or group into
            // false instead of throwing, and both comparisons ignore case.
            return others.ExperimentId?.Equals("spotlightincident742022", StringComparison.OrdinalIgnoreCase) == true
                   && others.ExperimentGroup?.Equals("release", StringComparison.OrdinalIgnoreCase) == true;
        }
    }
}
