/*
 * Runs one user registration or login flow at a time and lets callers await its outcome. Each
 * public entry point builds OAuth URL parameters and passes them to a single path. That path
 * either opens the register page embedded in the app or, when embedding is off, opens it in an
 * external browser and returns None at once. The embedded path keeps one TaskCompletionSource per
 * flow, and callers arriving while it is set await the same task. Terminate can be reached from
 * the page's Closed event, a profile change or a direct call; it clears the source, raises
 * Finished, completes the task and leaves the regulator's registration flow.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Url;
    using Dalrotia.Spotlight.Common.Utils.Browser;
    using DryIocAttributes;
    using Url;
    using ViewModels.Pages.Html;

    [ExportEx(typeof(IUserRegistrationFlow))]
    public class UserRegistrationFlow : IUserRegistrationFlow
    {
        private readonly IInternetExplorerInfo _internetExplorerInfo;
        private readonly IExternalBrowserOpenHelper _externalBrowserOpenHelper;
        /// <summary>
        /// Wraps the injected lazy view model so the Closed handler is attached once, on first
        /// access, without creating the page any earlier.
        /// </summary>
        private readonly Lazy<IRegisterPageViewModel> _registerPageViewModel;
        private readonly IUserEngagementFlowRegulator _regulator;

        /// <summary>
        /// Non-null only while an embedded flow is running. It is swapped with Interlocked so that
        /// start and termination can race without two flows owning it.
        /// </summary>
        private TaskCompletionSource<UserRegistrationFlowResult> _flowTaskCompletionSource;
        private UserRegistrationFlowResult _currentResult;

        public UserRegistrationFlow(IUserProfileModel profileModel, IInternetExplorerInfo internetExplorerInfo, IExternalBrowserOpenHelper externalBrowserOpenHelper, Lazy<IRegisterPageViewModel> registerPageViewModel, IUserEngagementFlowRegulator regulator)
        {
            _internetExplorerInfo = internetExplorerInfo;
            _externalBrowserOpenHelper = externalBrowserOpenHelper;
            _regulator = regulator;

            _registerPageViewModel = new Lazy<IRegisterPageViewModel>(() =>
            {
                registerPageViewModel.Value.Closed += OnRegistrationPageClosed;
                return registerPageViewModel.Value;
            });

            // The profile model itself is not kept; only this subscription is, so a profile change
            // can end a running flow.
            profileModel.ProfileChanged += OnProfileChanged;
        }

        public event EventHandler Starting;
        public event EventHandler<UserRegistrationFlowStartedEventArgs> Started;
        public event EventHandler<UserRegistrationFlowResult> Finished;

        public Task<UserRegistrationFlowResult> LoginUserAsync()
        {
            var urlParams = Dalrotia.Spotlight.UI.Common.Url.UrlParams.OAuth.WithParam("action", "gotologin");
            return RegisterUserAsync(urlParams);
        }

        public Task<UserRegistrationFlowResult> RegisterUserAsync()
        {
            return RegisterUserAsync(UrlParams.OAuth);
        }

        public Task<UserRegistrationFlowResult> RegisterUserWithEmailAsync(string email)
        {
            // A null email falls back to plain registration without an email_address parameter.
            var urlParams = email is null ? UrlParams.OAuth : UrlParams.OAuth.WithParam("email_address", email);
            return RegisterUserAsync(urlParams);
        }

        public Task<UserRegistrationFlowResult> UpdateUserAsync(bool checkAsync)
        {
            var urlParams = checkAsync ? UrlParams.OAuth.WithParam("action", "user_check_async") : UrlParams.OAuth.WithParam("action", "user_check_sync");
            return RegisterUserAsync(urlParams);
        }

        public void Terminate()
        {
            var taskCompletionSource = _flowTaskCompletionSource;
            // Only the caller that swaps the current source to null goes on, so a flow finishes
            // once even if page close and profile change both fire.
            if (taskCompletionSource is null || Interlocked.CompareExchange(ref _flowTaskCompletionSource, null, taskCompletionSource) != taskCompletionSource)
            {
                return;
            }

            var result = _currentResult;
            // Resets the stored result so a later flow does not report this one's outcome.
            _currentResult = UserRegistrationFlowResult.None;

            // Finished handlers run before the task is completed, so they see the result before
            // awaiting callers resume.
            Finished?.Invoke(this, result);
            taskCompletionSource.SetResult(result);
            Interlocked.Exchange(ref _flowTaskCompletionSource, null);

            _regulator.ExitFlow(UserEngagementFlow.Registration);
        }

        private IRegisterPageViewModel RegisterPageViewModel => _registerPageViewModel.Value;

        private void OnRegistrationPageClosed(object sender, ClosingReason reason)
        {
            // Any other closing reason keeps whatever result was already stored, and the flow
            // still ends.
            if (reason == ClosingReason.UserIsRegistered)
            {
                _currentResult = UserRegistrationFlowResult.ProfileUpdated;
            }

            this.Terminate();
        }

        private void OnProfileChanged(object sender, EventArgs e)
        {
            // Profile changes while no flow is running are ignored.
            if (_flowTaskCompletionSource is null)
            {
                return;
            }

            _currentResult = UserRegistrationFlowResult.ProfileUpdated;
            this.Terminate();
        }

        private async Task<UserRegistrationFlowResult> RegisterUserAsync(UrlParams urlParams)
        {
            UserRegistrationFlowResult result;
            if (_internetExplorerInfo.IsEmbeddingEnabled)
            {
                result = await this.RegisterUserEmbeddedAsync(urlParams);
            }
            else
            {
                result = await RegisterUserInExternalBrowserAsync();
            }

            return result;
        }

        private async Task<UserRegistrationFlowResult> RegisterUserEmbeddedAsync(UrlParams urlParams)
        {
            // When the regulator refuses entry, no flow is started and None is returned.
            if (!_regulator.TryEnterFlow(UserEngagementFlow.Registration))
            {
                return await Task.FromResult(UserRegistrationFlowResult.None);
            }

            var newCompletionSource = new TaskCompletionSource<UserRegistrationFlowResult>();
            // Installs the new source only if none is set; otherwise this call joins the running
            // flow and returns its result.
            var taskCompletionSource = Interlocked.CompareExchange(ref _flowTaskCompletionSource, newCompletionSource, null);
            if (taskCompletionSource != null)
            {
                return await taskCompletionSource.Task;
            }

            Starting?.Invoke(this, EventArgs.Empty);

            // Started is raised once URL setup has begun but before it finishes. After setup, the
            // returned task stays pending until Terminate completes the source.
            var urlSettings = RegisterPageViewModel.SetupUrlAsync(urlParams);
            Started?.Invoke(this, new UserRegistrationFlowStartedEventArgs(urlParams.Type));
            await urlSettings;

            return await newCompletionSource.Task;
        }

        private async Task<UserRegistrationFlowResult> RegisterUserInExternalBrowserAsync()
        {
            // This path neither enters the regulator nor tracks a flow, so Terminate and the
            // Starting, Started and Finished events do not apply to it.
            await _externalBrowserOpenHelper.OpenRegisterPageAsync();
            return UserRegistrationFlowResult.None;
        }
    }

    public class UserRegistrationFlowStartedEventArgs : EventArgs
    {
        public UserRegistrationFlowStartedEventArgs(UrlType urlType)
        {
            UrlType = urlType;
        }

        public UrlType UrlType { get; }
    }
}
