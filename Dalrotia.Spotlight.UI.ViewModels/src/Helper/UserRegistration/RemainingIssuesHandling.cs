/*
 * Decides when to raise ProceedFixRemaining after the user asks to fix the remaining issues. It
 * proceeds at once if the user is logged in, meaning the profile has a non-blank mail address, or
 * if no purchase is involved. Otherwise it starts email registration and waits for two things: the
 * registration flow finishing with ProfileUpdated, and a paid license. The event is raised on the
 * UI scheduler when both arrive or when 5 seconds pass. Logged-in state is read in the constructor
 * and refreshed on each profile change.
 */
using System;
using DryIocAttributes;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration
{
    [ExportEx(typeof(IRemainingIssuesHandling))]
    public sealed class RemainingIssuesHandling : IRemainingIssuesHandling, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<RemainingIssuesHandling>();
        /// <summary>
        /// Assigning a new wait disposes the previous one, so a repeated call leaves only one
        /// pending wait.
        /// </summary>
        private readonly SerialDisposable _subscription = new SerialDisposable();
        
        private readonly IUserRegistrationFlow _registrationFlow;
        private readonly IUserInfoServiceClient _userInfoClient;
        private readonly ILicenseModel _license;
        private readonly IScheduler _uiScheduler;
        private readonly IScheduler _taskScheduler;
        private readonly IDisposable _profileMonitorSubscription;
        private bool _userLoggedIn;

        public event Action ProceedFixRemaining;

        public RemainingIssuesHandling(IUserRegistrationFlow registrationFlow, IUserInfoServiceClient userInfoClient, ILicenseModel license, IUserProfileModel userProfileModel, [ImportEx("TaskScheduler")] IScheduler taskScheduler, [ImportEx("UiScheduler")] IScheduler uiScheduler)
        {
            _userInfoClient = userInfoClient;
            _registrationFlow = registrationFlow;
            _license = license;
            _taskScheduler = taskScheduler;
            _uiScheduler = uiScheduler;

            _userLoggedIn = userProfileModel.GetProfileInfo().HasValue((p) => !string.IsNullOrWhiteSpace(p.MailAddress));

            _profileMonitorSubscription = Observable.FromEventPattern(userProfileModel, nameof(userProfileModel.ProfileChanged))
                .Select(_ => userProfileModel.GetProfileInfo())
                .Where(profile => profile.HasValue())
                .Subscribe(profile => _userLoggedIn = profile.HasValue(p => !string.IsNullOrWhiteSpace(p.MailAddress)));
        }

        public void FixRemainingAfterLogin(bool purchase)
        {
            // Either condition is enough to proceed at once. For example, a logged-out user with
            // purchase false proceeds, while a logged-out user with purchase true waits for
            // registration.
            if (_userLoggedIn || !purchase)
            {
                _logger.Verbose("fixing remaining issues, login: {UserLoggedIn}, purchase: {Purchase}", _userLoggedIn, purchase);
                ProceedFixRemaining?.Invoke();
                return;
            }

            // Only the ProfileUpdated result counts; any other Finished result is ignored, so the
            // wait goes on until the timeout.
            IObservable<EventPattern<UserRegistrationFlowResult>> profileUpdated = Observable
                .FromEventPattern<UserRegistrationFlowResult>(_registrationFlow, nameof(_registrationFlow.Finished))
                .Where(x => x.EventArgs == UserRegistrationFlowResult.ProfileUpdated);

            // Licenses that are not paid are filtered out, so only a paid license completes this
            // side of the wait.
            IObservable<ILicense> licenseAvailable = _license.LicenseFeed.Where(l => l.IsPaid());

            // CombineLatest emits once both sources have produced a value. Timeout turns a
            // 5-second wait into an error, and FirstOrDefaultAsync ends the sequence after its
            // first value. Both the value path and the error path raise the event on the UI
            // scheduler, so the fix goes ahead even if registration or licensing never completes.
            // Subscribing before registration starts means an early Finished event is not missed.
            _subscription.Disposable = profileUpdated.CombineLatest(licenseAvailable)
                .Timeout(TimeSpan.FromSeconds(5), _taskScheduler)
                .ObserveOn(_uiScheduler)
                .FirstOrDefaultAsync()
                .Subscribe(
                    _ =>
                    {
                        _logger.Verbose("Fixing remaining issues after registration flow");
                        ProceedFixRemaining?.Invoke();
                    }, 
                    _ =>
                    {
                        ProceedFixRemaining?.Invoke();
                    });

            // The returned task is not awaited. When no email is known, ValueOrDefault passes the
            // default value for a string.
            _registrationFlow.RegisterUserWithEmailAsync(GetUserEmail().ValueOrDefault());
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _profileMonitorSubscription.Dispose();
        }

        private Maybe<string> GetUserEmail() => Maybe.Some(_userInfoClient)
                                                      .Select(client => client.GetUserInfo())
                                                      .Select(userInfo => userInfo.Info)
                                                      .Select(info => info.Email);
    }
}
