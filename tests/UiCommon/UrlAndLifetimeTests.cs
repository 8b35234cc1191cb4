using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Configuration;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.UI.Common.Lifetime;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Resources;
using Xunit;

namespace Spotlight.Tests.UiCommon
{
    public class UrlAndLifetimeTests
    {
        [Fact]
        public void UrlFactory_BuildsTheViewAddress_FromLanguagePageAndQuery()
        {
            var translation = new FakeTranslationManager { CurrentLanguage = new CultureInfo("de-DE") };
            var factory = new UrlFactory(() => new FakeQueryBuilder(), translation, new FakeDomains(), new PageLookup());

            var url = factory.Create(new UrlParams { Type = UrlType.GetAntivirus, Source = UrlSource.GetSupport });
            Assert.Equal("https://spotlight.backend.test/de/view/plans-antivirus?source=GetSupport", url.Uri.ToString());

            translation.CurrentLanguage = new CultureInfo("pt-BR");
            Assert.Equal("/pt-br/view/oauth", factory.Create(UrlParams.OAuth).Uri.AbsolutePath);
        }

        [Fact]
        public void PageLookup_TellsPlansPagesByTypeAndByAddress()
        {
            var lookup = new PageLookup();

            Assert.True(lookup.IsPlansUrlType(UrlType.Renewal));
            Assert.False(lookup.IsPlansUrlType(UrlType.SwuUpsell));
            Assert.True(lookup.IsPlansUrlType(new Uri("https://spotlight.backend.test/en/view/plans-antivirus?x=1")));
            Assert.False(lookup.IsPlansUrlType(new Uri("https://spotlight.backend.test/en/view/upsell")));
            Assert.False(lookup.IsPlansUrlType((Uri)null));
        }

        [Fact]
        public async Task SpotlightUrlService_GivesNoUrl_WhenTheBackendAnswersWithABodyThatIsNoUrlDocument()
        {
            var service = new SpotlightUrlService(new BackendUrlService(new AnsweringAcpClient("not json")), new PageLookup());

            var lookup = service.GetUrlAsync(new UrlParams { Type = UrlType.GetAntivirus });
            Assert.Same(lookup, await Task.WhenAny(lookup, Task.Delay(5000)));
            Assert.False((await lookup).HasValue());
        }

        [Fact]
        public async Task ApplicationLifetime_CompletesBackgroundTasksOnlyWhenEveryExitHoldIsReleased()
        {
            var lifetime = new ApplicationLifetime();
            var warned = 0;
            ((IApplicationLifetime)lifetime).BeforeApplicationExit += (s, e) => warned++;
            var first = lifetime.PreventApplicationExit();
            var second = lifetime.PreventApplicationExit();

            var completion = lifetime.CompleteBackgroundTasks();
            Assert.Equal(1, warned);
            first.Dispose();
            Assert.NotSame(completion, await Task.WhenAny(completion, Task.Delay(200)));

            second.Dispose();
            Assert.Same(completion, await Task.WhenAny(completion, Task.Delay(5000)));
        }

        [Fact]
        public void ApplicationStateFeed_StartsHiddenOnTheStartHiddenSwitch_AndTurnsVisibleOnce()
        {
            var feed = new ApplicationStateFeed(new FakeEnvironment("app.exe", "/starthidden"));
            var states = new List<ApplicationState>();
            feed.Subscribe(states.Add);

            feed.SetToVisible();
            feed.SetToVisible();
            Assert.Equal(new[] { ApplicationState.Hidden, ApplicationState.Normal }, states.ToArray());

            Assert.Equal(ApplicationState.Normal, new ApplicationStateFeed(new FakeEnvironment("app.exe", "/ShowSettings")).CurrentState);
        }

        private class FakeEnvironment : IEnvironment
        {
            private readonly string[] _arguments;

            public FakeEnvironment(params string[] arguments) => _arguments = arguments;

            public string[] GetCommandLineArgs() => _arguments;
            public string GetFolderPath(Environment.SpecialFolder folder) => throw new NotSupportedException();
            public string GetWindowsFolder() => throw new NotSupportedException();
            public string GetEnvironmentVariable(string variable) => throw new NotSupportedException();
            public OperatingSystem OsVersion => throw new NotSupportedException();
            public OperatingSystemPlatform OsPlatform => throw new NotSupportedException();
            public int? UpdateBuildRevision => throw new NotSupportedException();
            public bool Is64BitOperatingSystem => throw new NotSupportedException();
            public bool UserInteractive => throw new NotSupportedException();
        }

        /// <summary>
        /// Answers every request OK with Body; like the UI's ACP client, it only logs what the
        /// response handler throws.
        /// </summary>
        private class AnsweringAcpClient : IAcpClient
        {
            private readonly string _body;

            public AnsweringAcpClient(string body) => _body = body;

            public event EventHandler<string> ResponseError;

            public void Get(Request request, Action<Response> responseHandler)
            {
                try
                {
                    responseHandler(new Response(request.Id, HttpStatusCode.OK, _body));
                }
                catch (Exception ex)
                {
                    ResponseError?.Invoke(this, ex.Message);
                }
            }

            public void Post(Request request, Action<Response> responseHandler) => throw new NotSupportedException();
            public void Subscribe(string host, string path, Action<Notification> notificationHandler) => throw new NotSupportedException();
        }

        private class FakeDomains : IDomainProvider
        {
            public string BackendDomain => "backend.test";
            public string DownloadDomain => "download.test";
            public string UpdateDomain => "update.test";
        }

        private class FakeTranslationManager : FakeTranslator, ITranslationManager
        {
            public event EventHandler LanguageChanged;
            public IEnumerable<CultureInfo> Languages => new[] { CurrentLanguage };
            public void SetCurrentLanguage(CultureInfo cultureInfo, bool storeLanguage = true) => CurrentLanguage = cultureInfo;
            public CultureInfo GetSupportedLanguage(CultureInfo culture) => culture;
        }

        /// <summary>
        /// Puts only the source into the query.
        /// </summary>
        private class FakeQueryBuilder : IExtendedUrlQueryBuilder
        {
            private readonly List<(string, string)> _parameters = new List<(string, string)>();

            public IExtendedUrlQueryBuilder AddLanguage() => this;
            public IExtendedUrlQueryBuilder AddTheme() => this;
            public IExtendedUrlQueryBuilder AddDebug() => this;
            public IExtendedUrlQueryBuilder AddExperimentGroup() => this;
            public IExtendedUrlQueryBuilder AddStartTimeStamp() => this;
            public IExtendedUrlQueryBuilder AddCustomParams(UrlParams urlParams) => this;

            public IExtendedUrlQueryBuilder AddSource(UrlSource source)
            {
                if (source != UrlSource.None)
                    _parameters.Add(("source", source.ToString()));
                return this;
            }

            public IReadOnlyQueryParameterCollection Build() => QueryParameterCollection.Create(_parameters.ToArray());
        }
    }
}
