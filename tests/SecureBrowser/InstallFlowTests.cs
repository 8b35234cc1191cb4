using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SecureBrowser.ViewModels;
using Xunit;

namespace Spotlight.Tests.SecureBrowser
{
    public class InstallFlowTests
    {
        private readonly FakeInstaller _service = new FakeInstaller();
        private readonly FakePage _page = new FakePage();
        private readonly FakeNavigation _navigation = new FakeNavigation();
        private readonly FakeStarter _starter = new FakeStarter();
        private readonly InstallFlow _flow;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        public InstallFlowTests()
        {
            _flow = new InstallFlow(_service, _page, _navigation, new InlineDispatcher(), new TaskRunner(), _starter);
        }

        [Fact]
        public void Initialize_ShowsThePageOfWhatTheServiceKnows()
        {
            foreach (var (status, response, page) in new[]
                     {
                         (InstallationStatus.NotInstalled, EResponse.Ok, "Intro"),
                         (InstallationStatus.Installing, EResponse.Ok, "Progress"),
                         (InstallationStatus.AlreadyInstalled, EResponse.Ok, "Done"),
                         (InstallationStatus.Installing, EResponse.Error, "Intro")
                     })
            {
                _service.Status = new DefaultResponse<InstallationStatus?>(status) { Response = response };
                _flow.Initialize();
                Assert.Equal(page, _page.Shown[_page.Shown.Count - 1]);
            }
        }

        [Fact]
        public void Install_ShowsProgress_ThenTheOutcomeTheServiceReports_AndTryAgainRepeatsTheArguments()
        {
            _flow.Install(true);
            Assert.Equal(typeof(SecureBrowserProxyViewModel), _navigation.Pages[0]);
            Assert.Equal("Progress", _page.Shown[0]);
            // The service is called on a thread-pool thread: the fakes' lists are read under their locks.
            Assert.True(SpinWait.SpinUntil(() => { lock (_service.Installs) return _service.Installs.Count == 1; }, Timeout));
            lock (_service.Installs)
                Assert.True(_service.Installs[0].SetAsDefaultBrowser);

            _service.RaiseStatus(InstallationStatus.DownloadFailed);
            Assert.Equal("DownloadFailed", _page.Shown[1]);

            _service.InstallResponse = EResponse.Error;
            _flow.TryAgain();
            Assert.True(SpinWait.SpinUntil(() => { lock (_page.Shown) return _page.Shown.Count == 4; }, Timeout));
            lock (_service.Installs)
                Assert.Same(_service.Installs[0], _service.Installs[1]);
            lock (_page.Shown)
                Assert.Equal(new[] { "Progress", "DownloadFailed", "Progress", "Error" }, _page.Shown.ToArray());

            _service.RaiseStatus(InstallationStatus.SuccessRestartRequired);
            Assert.Equal("Done", _page.Shown[4]);

            _flow.OpenBrowser();
            Assert.Equal(@"C:\Browser\browser.exe", _starter.Started);
        }

        private class FakeInstaller : ISecureBrowserInstallerServiceClient
        {
            public DefaultResponse<InstallationStatus?> Status = new DefaultResponse<InstallationStatus?>(InstallationStatus.NotInstalled) { Response = EResponse.Ok };
            public EResponse InstallResponse = EResponse.Ok;
            public readonly List<InstallArgs> Installs = new List<InstallArgs>();

            public event EventHandler<ProgressChangedArgs> ProgressChanged;
            public event EventHandler<InstallationStatusChangedArgs> StatusChanged;

            public void RaiseStatus(InstallationStatus status) =>
                StatusChanged?.Invoke(this, new InstallationStatusChangedArgs { Status = status });

            public DefaultResponse<bool> IsFeatureAvailable() => throw new NotSupportedException();
            public DefaultResponse<bool> IsBrowserInstalled() => throw new NotSupportedException();
            public DefaultResponse<bool> AreOtherSecureBrowsersInstalled() => throw new NotSupportedException();

            public DefaultResponse<string> GetBrowserPath() => new DefaultResponse<string>(@"C:\Browser\browser.exe") { Response = EResponse.Ok };

            public DefaultResponse<InstallationProgress?> GetProgress() => new DefaultResponse<InstallationProgress?>();

            public DefaultResponse<InstallationStatus?> GetStatus() => Status;

            public DefaultResponse Install(InstallArgs args)
            {
                lock (Installs)
                    Installs.Add(args);
                return new DefaultResponse(InstallResponse);
            }
        }

        private class FakePage : IInstallProxyViewModel
        {
            public readonly List<string> Shown = new List<string>();

            public event PropertyChangedEventHandler PropertyChanged;
            public event HidingCompleteHandler HidingComplete;

            public void ShowIntroView() => Add("Intro");
            public void ShowProgressView() => Add("Progress");
            public void ShowDoneView() => Add("Done");
            public void ShowErrorView() => Add("Error");
            public void ShowDownloadFailedView() => Add("DownloadFailed");

            public void OnShowView(object previousViewModel) { }
            public void OnStartHidingView(object newViewModel) { }
            public void OnViewIsShown() { }
            public void OnShutdown() { }

            private void Add(string page)
            {
                lock (Shown)
                    Shown.Add(page);
            }
        }

        private class FakeNavigation : INavigationService
        {
            public readonly List<Type> Pages = new List<Type>();

            public string CurrentViewKey => null;

            public T NavigateTo<T>() where T : class, IViewModel
            {
                Pages.Add(typeof(T));
                return null;
            }

            public T NavigateTo<T>(T page) where T : class, IViewModel => throw new NotSupportedException();
            public T NavigateTo<T>(IAnimation animation) where T : class, IViewModel => throw new NotSupportedException();
            public T NavigateTo<T>(T page, IAnimation animation) where T : class, IViewModel => throw new NotSupportedException();
            public void NavigateBack() => throw new NotSupportedException();
            public void NavigateToMainPage() => throw new NotSupportedException();
            public void NavigateToDashboard() => throw new NotSupportedException();
            public void SetDashboardAsCurrentView() => throw new NotSupportedException();
            public IDisposable RegisterNavigateBack(Action navigateBack) => throw new NotSupportedException();
            public bool IsNavigateBackRegistered() => throw new NotSupportedException();
            public void UpdateCurrentViewKey(string viewKey) => throw new NotSupportedException();
        }

        private class InlineDispatcher : IUiThreadDispatcher
        {
            public void BeginInvoke(Action action) => action();
            public Task BeginInvoke(Action action, DispatcherPriority priority, params object[] args) => throw new NotSupportedException();
            public void Invoke(Action action) => throw new NotSupportedException();
            public Maybe<TResult> Invoke<TResult>(Func<TResult> action) => throw new NotSupportedException();
            public Maybe<DispatcherOperation> InvokeAsync(Action action) => throw new NotSupportedException();
        }

        private class FakeStarter : IProcessStarter
        {
            public string Started;

            public bool StartAndForget(string fileName, string arguments)
            {
                Started = fileName;
                return true;
            }

            public Result<int, ProcessStartResult> StartAndWaitSigned(string fileName, string arguments, TimeSpan timeout, bool useShellExecute = false) => throw new NotSupportedException();
            public ProcessStartResult StartAndForgetSigned(string fileName, string arguments) => throw new NotSupportedException();
            public ProcessStartResult StartSigned(IProcess process) => throw new NotSupportedException();
            public Result<int, ProcessStartResult> StartSigned(string fileName, string arguments, bool startInUserContext = false) => throw new NotSupportedException();
        }
    }
}
