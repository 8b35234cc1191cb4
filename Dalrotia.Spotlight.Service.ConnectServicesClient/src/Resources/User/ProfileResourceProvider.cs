/*
 * Serves the user's profile as the launcher /profiles ACP resource and pushes profile changes to
 * local observers. Start subscribes to backend /v2/users notifications and to the OAuth token
 * feed, registers the resource handler, and triggers a first refresh; every token-feed value
 * triggers another. A fetch reads the profile from the secure API, caches it, and falls back to
 * the cached copy when the fetch fails or is empty. Each profile sent out is retyped, broadcast as
 * a POST notification on launcher /profiles, and then pushed into the updates subject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Extensions;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.User
{
    /// <summary>
    /// Treats two profile resources as equal when JsonBasedComparer says so; UpdatesFeed uses it to
    /// drop a profile identical to the one just before it.
    /// </summary>
    internal class
        ProfileResourceComparer : IEqualityComparer<Resource<ProfileInfoData>>
    {
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static ProfileResourceComparer Instance { get; } =
            new ProfileResourceComparer();

        ProfileResourceComparer()
        {
        }

        public bool Equals(Resource<ProfileInfoData> x, Resource<ProfileInfoData> y)
        {
            return JsonBasedComparer.Equals(x, y);
        }

        public int GetHashCode(Resource<ProfileInfoData> obj)
        {
            return obj.GetHashCode();
        }
    }

    [ExportEx(typeof(IProfileResourceProvider))]
    [ExportEx(typeof(IManagedService))]
    internal class ProfileResourceProvider : IProfileResourceProvider, IStartStoppable, IDisposable
    {
        /// <summary>
        /// Computed once; ConvertFromUser writes it into every profile's Type so profiles from
        /// /v2/users carry the ProfileInfoData ACP type name.
        /// </summary>
        static readonly string ProfileInfoDataAcpTypeName =
            typeof(ProfileInfoData).GetAcpTypeName();

        private readonly IAcpMessageBroker _messageBroker;

        private readonly ISecureApiService<ProfileInfoData>
            _secureApiService;

        private readonly IOAuthTokenFeed _tokenFeed;
        private readonly ITaskRunner _taskRunner;
        private readonly IProfileCache _profileCache;

        /// <summary>
        /// Receives every profile sent by SendProfileUpdateNotification; UpdatesFeed filters it
        /// before subscribers see it.
        /// </summary>
        private readonly Subject<Resource<ProfileInfoData>> _profileUpdates =
            new Subject<Resource<ProfileInfoData>>();

        private IDisposable _tokenSubscription;
        private bool _isDisposed;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ProfileResourceProvider>();

        public ProfileResourceProvider(IAcpMessageBroker messageBroker,
            IOAuthTokenFeed tokenFeed,
            ISecureApiService<ProfileInfoData> secureApiService,
            ITaskRunner taskRunner, IProfileCache profileCache)
        {
            _messageBroker = messageBroker;
            _tokenFeed = tokenFeed;
            _secureApiService = secureApiService;
            _taskRunner = taskRunner;
            _profileCache = profileCache;
        }

        /// <summary>
        /// Each read builds a new DistinctUntilChanged pipeline. A subscriber therefore sees only
        /// profiles sent after it subscribes, and compares each one against the last profile it
        /// received.
        /// </summary>
        public IObservable<Resource<ProfileInfoData>> UpdatesFeed =>
            _profileUpdates.DistinctUntilChanged(ProfileResourceComparer.Instance);

        public void Start()
        {
            // Start cannot be used after Dispose, because the subject has already been released.
            if (_isDisposed) throw new ObjectDisposedException(nameof(ProfileResourceProvider));

            _messageBroker.CreateSubscription<ProfileInfoData>(
                new ResourceLocation("backend", "/v2/users"), notification =>
                {
                    // Payload or Data may be null here; SendProfileUpdateNotification logs and
                    // skips such profiles.
                    SendProfileUpdateNotification(notification.Payload?.Data);
                });

            // The token value itself is ignored; any emission just schedules a refresh.
            _tokenSubscription = _tokenFeed.Subscribe(
                _ =>
                {
                    Refresh();
                }
            );

            _messageBroker.RegisterResource(
                new ResourceLocation("launcher", "/profiles"),
                HandleMessage);

            // Initial fetch, so a profile is published without waiting for the first token event.
            Refresh();
        }

        public void Stop()
        {
            // Only the token subscription is released; the broker subscription and resource
            // registration made in Start stay in place.
            _tokenSubscription?.Dispose();
        }

        public async Task<Maybe<Resource<ProfileInfoData>>> GetProfileAsync()
        {
            var getProfileTask = _secureApiService.GetAllAsync("");

            var profileMaybe = (await getProfileTask).Match(profiles =>
            {
                // An empty result is handled like an error: it is logged, and the cache fallback
                // below decides the result.
                if (!profiles.Data.Any())
                {
                    _logger.Error("No user profile data available.");
                    return Maybe<Resource<ProfileInfoData>>.None;
                }

                // Only the first entry is used. It is retyped and written to the cache so later
                // failed fetches can fall back to it.
                var profile = ConvertFromUser(profiles.Data[0]);
                _profileCache.Write(profile);
                return profile.AsMaybe();
            }, err =>
            {
                _logger.Error("Failed to get profile resource. Error: {Error}",
                    err);
                return Maybe<Resource<ProfileInfoData>>.None;
            });

            // A fetched profile wins; otherwise the cache's TryRead result is returned, which is
            // None when nothing was ever cached.
            return profileMaybe.ValueOrMaybe(_profileCache.TryRead);
        }

        public void Refresh()
        {
            // Refresh returns at once and the fetch runs on the thread pool; when neither fetch
            // nor cache yields a profile, nothing is sent.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                (await GetProfileAsync()).MatchSome(SendProfileUpdateNotification);
            });
        }

        public void Dispose()
        {
            // Makes repeated Dispose calls harmless.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _profileUpdates.Dispose();
            Stop();
        }

        void SendProfileUpdateNotification(Resource<ProfileInfoData> profile)
        {
            if (profile?.Attributes == null)
            {
                _logger.Error("Attempted to send an empty Profile notification. Skipping...");
                return;
            }

            // Needed for profiles arriving from the /v2/users subscription, which have not passed
            // through GetProfileAsync.
            profile = ConvertFromUser(profile);

            var notification = Notification.Create("POST", "/profiles",
                "launcher",
                new SingleResourceDocument<ProfileInfoData>
                {
                    Data = profile
                });

            _messageBroker.DispatchNotification(notification);

            _profileUpdates.OnNext(profile);
        }

        void HandleMessage(Request request)
        {
            // Only GET is served; any other verb gets 405 right away, without a fetch.
            if (request.Verb != "GET")
            {
                _messageBroker.HandleResponse(Response.Create(request.Id,
                    System.Net.HttpStatusCode.MethodNotAllowed));
                return;
            }

            // The reply is sent later from the thread pool: 200 with the fresh or cached profile,
            // or 500 when neither exists. This path updates the cache but sends no notification.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                var response = (await GetProfileAsync()).Match(
                    data => Response.Create(request.Id,
                        System.Net.HttpStatusCode.OK,
                        data),
                    () => Response.Create(request.Id,
                        System.Net.HttpStatusCode.InternalServerError));
                _messageBroker.HandleResponse(response);
            });
        }

        /// <summary>
        /// Sets Type on the passed instance and returns that same object instead of a copy; null
        /// passes straight through.
        /// </summary>
        static Resource<ProfileInfoData> ConvertFromUser(
            Resource<ProfileInfoData> user)
        {
            if (user == null)
            {
                return null;
            }

            user.Type = ProfileInfoDataAcpTypeName;

            return user;
        }
    }
}
