using System;
using System.Net;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Licensing.Profile
{
    /// <summary>
    /// The user's profile as the connect services publish it on the ACP broker ("launcher"
    /// /profiles): every profile notification updates it, Refresh asks for it. A user is registered
    /// when the profile carries a mail address; a known profile that gains, loses or changes its
    /// address is a login, a logout or a login change.
    /// </summary>
    [ExportEx(typeof(IProfileProvider))]
    public sealed class ProfileProvider : IProfileProvider
    {
        private static readonly ResourceLocation ProfilesLocation = new ResourceLocation("launcher", "/profiles");

        private readonly IAcpMessageBroker _messageBroker;
        private readonly Subject<ProfileInfoData> _profiles = new Subject<ProfileInfoData>();
        private readonly string _subscriptionId;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProfileProvider>();

        public ProfileProvider(IAcpMessageBroker messageBroker)
        {
            _messageBroker = messageBroker;

            Profile = _profiles.Select(profile => Maybe.Some(profile)).ToProperty(Maybe<ProfileInfoData>.None);
            LoginStateChanges = _profiles
                .Select(profile => profile.MailAddress)
                .Buffer(2, 1)
                .Where(pair => pair.Count == 2)
                .Select(pair => ToLoginStateChange(pair[0], pair[1]))
                .Where(change => change != LoginStateChange.None);

            _subscriptionId = _messageBroker.CreateSubscription<ProfileInfoData>(ProfilesLocation,
                notification => OnProfile(notification.Payload?.Data?.Attributes));
        }

        public IObservable<LoginStateChange> LoginStateChanges { get; }

        public IReactiveProperty<Maybe<ProfileInfoData>> Profile { get; }

        public void Refresh()
        {
            _messageBroker.DispatchRequest<ProfileInfoData>(Request.Create("GET", ProfilesLocation.Host, ProfilesLocation.Path), response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _logger.Warning("Profile request answered {StatusCode}", response.StatusCode);
                    return;
                }

                OnProfile(response.Payload?.Data?.Attributes);
            });
        }

        public Maybe<bool> IsUserRegistered() => Profile.Value.Select(profile => IsValidMailAddress(profile.MailAddress));

        public Maybe<string> GetMailAddress() => Profile.Value.Select(profile => profile.MailAddress).Where(IsValidMailAddress);

        public void Dispose()
        {
            _messageBroker.RemoveSubscription(_subscriptionId);
            _profiles.OnCompleted();
            Profile.Dispose();
            _profiles.Dispose();
        }

        private void OnProfile(ProfileInfoData profile)
        {
            if (profile != null)
            {
                _profiles.OnNext(profile);
            }
        }

        private static LoginStateChange ToLoginStateChange(string previousMailAddress, string mailAddress)
        {
            var wasRegistered = IsValidMailAddress(previousMailAddress);
            var isRegistered = IsValidMailAddress(mailAddress);

            if (!wasRegistered)
            {
                return isRegistered ? LoginStateChange.LoggedIn : LoginStateChange.None;
            }

            if (!isRegistered)
            {
                return LoginStateChange.LoggedOut;
            }

            return string.Equals(previousMailAddress, mailAddress, StringComparison.OrdinalIgnoreCase)
                ? LoginStateChange.None
                : LoginStateChange.LoginChanged;
        }

        private static bool IsValidMailAddress(string mailAddress) => !string.IsNullOrWhiteSpace(mailAddress);
    }
}
