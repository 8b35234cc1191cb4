/*
 * Prepares an incoming app-event resource before it is sent to the backend. It loads the device id
 * and the user profile, and fails with JsonApiException if either is absent. It then clears the
 * resource's meta, adds "user" and "device" relationships, and adds the active experiment to the
 * attributes when one is fully set. AppEventsProxy calls ContributeAsync after validation and
 * before posting, and turns the JsonApiException into an error response.
 */
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.User;
using DryIocAttributes;
using JetBrains.Annotations;
using System.Threading.Tasks;
using static Dalrotia.Acp.Resources.Common.AppEvent;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AppEvents
{
    [ExportEx(typeof(IAppEventsContributor))]
    internal class AppEventsContributor : IAppEventsContributor
    {
        private readonly IBackendDeviceIdProvider _backendDeviceIdProvider;
        private readonly IProfileResourceProvider _profileResourceProvider;
        private readonly IActiveExperiment _activeExperiment;

        public AppEventsContributor(IBackendDeviceIdProvider backendDeviceIdProvider,
            IProfileResourceProvider profileResourceProvider, IActiveExperiment activeExperiment)
        {
            _backendDeviceIdProvider = backendDeviceIdProvider;
            _profileResourceProvider = profileResourceProvider;
            _activeExperiment = activeExperiment;
        }

        public async Task ContributeAsync([NotNull] Dalrotia.Acp.Messages.JsonApi.Resource<AppEvent> appEvent)
        {
            Dalrotia.Common.Guards.Guard.NotNull(appEvent, nameof(appEvent));

            // Both lookups are awaited before either result is checked. The profile is checked
            // first, so when both are missing the caller sees the user-ID message.
            var maybeDeviceId = await _backendDeviceIdProvider.GetDeviceIdAsync();

            var profile = await _profileResourceProvider.GetProfileAsync();
            var userProfile = profile.ValueOrThrow(
                () => new JsonApiException("Could not read the user ID, please try again later"));
            var deviceId = maybeDeviceId.ValueOrThrow(
                () => new JsonApiException("Could not read the device ID, please try again later."));

            // Removes the meta block, which held the token metadata that AppEventsRequestValidator
            // read. The resource posted later therefore carries no meta.
            appEvent.Meta = null;
            appEvent.AddRelationship("user", new Dalrotia.Acp.Messages.JsonApi.Relationship
            {
                Id = userProfile.Id,
                Type = "users"
            });

            appEvent.AddRelationship("device", new Dalrotia.Acp.Messages.JsonApi.Relationship
            {
                Id = deviceId,
                Type = "devices"
            });

            // If Attributes is null, no experiment is added. A null from GetExperiment is also a
            // no-op, because AddExperiment ignores null.
            appEvent.Attributes?.AddExperiment(GetExperiment());
        }

        /// <summary>
        /// Returns null unless both the id and the group are non-blank. For example, Id "a" with
        /// Group " " gives null, and Id "a" with Group "b" gives Experiment{Id="a", Group="b"}.
        /// </summary>
        private Experiment GetExperiment()
        {
            var id = _activeExperiment.Id;
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }

            var group = _activeExperiment.Group;
            if (string.IsNullOrWhiteSpace(group))
            {
                return null;
            }

            return new Experiment
            {
                Group = group,
                Id = id
            };
        }
    }
}
