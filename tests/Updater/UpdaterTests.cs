using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Updater;
using Dalrotia.Spotlight.Common.Updater.Installers;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Updater;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using DryIoc;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Spotlight.Tests.Updater
{
    /// <summary>
    /// The updater's own decisions: its run mode, what the update bridge's answer offers, and the
    /// exit code it reports.
    /// </summary>
    public class UpdaterTests
    {
        [Fact]
        public void The_run_mode_and_the_version_check_switch_come_from_the_arguments_the_last_mode_wins()
        {
            var options = new ProgramOptions(new TestEnvironment(true, "updater.exe", "/CheckOnly", "--SKIPVERSIONCHECK"));
            Assert.Equal(UpdaterRunMode.CheckOnly, options.RunMode);
            Assert.True(options.SkipVersionCheck);

            options.LoadFromArgs(new[] { "InstallService", "-uninstallservice" });
            Assert.Equal(UpdaterRunMode.UninstallService, options.RunMode);

            var unknown = new ProgramOptions(new TestEnvironment(true, "updater.exe", "/Update"));
            Assert.Equal(UpdaterRunMode.Undefined, unknown.RunMode);
            Assert.False(unknown.SkipVersionCheck);
        }

        [Fact]
        public void The_bridge_answer_names_the_update_to_download_a_disabled_product_or_an_error_answer_gives_none()
        {
            using (var bridge = new BridgeServer(request =>
                       (int)request["params"]["productId"] == 2239
                           ? "{\"result\":{\"server\":\"https://downloads.example.test/\",\"filenames\":[\"spotlight/v5/setup.exe\"],\"componentId\":\"spotlight\"}}"
                           : "{\"error\":{\"message\":\"unknown product\",\"code\":3}}"))
            {
                var configurations = new[]
                {
                    new Configuration(bridge.Url, true, 2239),
                    new Configuration(bridge.Url, false, 2240),
                    new Configuration(bridge.Url, true, 2241)
                };

                var updates = new UpdateBridge(new HttpClient(), new UpdateInfoFactory(), configurations).GetUpdateInfos().ToList();

                var update = Assert.Single(updates);
                Assert.Equal("spotlight", update.ComponentId);
                Assert.Equal("setup.exe", update.FileName);
                Assert.Equal(new Uri("https://downloads.example.test/spotlight/v5/setup.exe"), update.DownloadUrl);
                Assert.Equal(new[] { 2239, 2241 }, bridge.Requests.Select(request => (int)request["params"]["productId"]));
                Assert.All(bridge.Requests, request => Assert.Equal("getUpdateUrl", (string)request["method"]));
            }
        }

        [Fact]
        public void A_bridge_answer_with_a_download_url_names_the_bare_file_to_save()
        {
            using (var bridge = new BridgeServer(request =>
                       "{\"result\":{\"downloadUrl\":\"https://downloads.example.test/spotlight/v5/setup.exe\",\"filename\":\"spotlight/v5/setup.exe\",\"componentId\":\"spotlight\"}}"))
            {
                var update = new UpdateBridge(new HttpClient(), new UpdateInfoFactory(), new[] { new Configuration(bridge.Url, true, 2239) }).GetUpdateInfos().Single();

                Assert.Equal("setup.exe", update.FileName);
                Assert.Equal(new Uri("https://downloads.example.test/spotlight/v5/setup.exe"), update.DownloadUrl);
            }
        }

        [Fact]
        public void Check_only_reports_updates_available_or_none_and_an_error_when_checking_is_not_allowed()
        {
            var update = new UpdateInfo("spotlight", "setup.exe", new Uri("https://downloads.example.test/setup.exe"));

            Assert.Equal(1, (int)Runner(UpdaterRunMode.CheckOnly, true, true, update).Run());
            Assert.Equal(0, (int)Runner(UpdaterRunMode.CheckOnly, true, true).Run());
            Assert.Equal(ExitCode.Error, Runner(UpdaterRunMode.CheckOnly, true, false, update).Run());
        }

        [Fact]
        public void Check_and_install_refused_is_an_error_to_a_user_but_success_to_the_service_manager()
        {
            var prerequisites = new Prerequisites(false);

            Assert.Equal(ExitCode.Error, Runner(UpdaterRunMode.CheckAndInstall, true, prerequisites).Run());
            Assert.True(prerequisites.InstallAsked);
            Assert.Equal(ExitCode.Success, Runner(UpdaterRunMode.CheckAndInstall, false, new Prerequisites(false)).Run());
        }

        private static UpdaterRunner Runner(UpdaterRunMode mode, bool interactive, bool allowed, params UpdateInfo[] updates) =>
            Runner(mode, interactive, new Prerequisites(allowed), updates);

        private static UpdaterRunner Runner(UpdaterRunMode mode, bool interactive, Prerequisites prerequisites, params UpdateInfo[] updates)
        {
            var options = new ProgramOptions(new TestEnvironment(interactive, "updater.exe", mode.ToString()));
            return new UpdaterRunner(new Updates(updates), options, new Info(), null, prerequisites,
                new TestEnvironment(interactive), new Lazy<Dalrotia.Spotlight.Common.Updater.ServiceInstaller.IUpdaterServiceInstaller>(() => null),
                new Services(), new Container(), new SingleInstanceFactory());
        }

        /// <summary>
        /// Plays the update bridge on this machine: answers each posted request with the answer
        /// the test gives for it.
        /// </summary>
        private sealed class BridgeServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly Func<JObject, string> _answer;
            private readonly Task _serving;

            public BridgeServer(Func<JObject, string> answer)
            {
                _answer = answer;
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = new Uri($"http://localhost:{port}/");
                _listener.Prefixes.Add(Url.ToString());
                _listener.Start();
                _serving = Task.Run(Serve);
            }

            public Uri Url { get; }

            public List<JObject> Requests { get; } = new List<JObject>();

            public void Dispose()
            {
                _listener.Close();
            }

            private void Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        var request = JObject.Parse(reader.ReadToEnd());
                        lock (Requests)
                        {
                            Requests.Add(request);
                        }

                        var body = Encoding.UTF8.GetBytes(_answer(request));
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
            }
        }

        private sealed class Configuration : IUpdateBridgeConfiguration
        {
            private readonly int _productId;

            public Configuration(Uri url, bool enabled, int productId)
            {
                UpdateBridgeUrl = url;
                IsEnabled = enabled;
                _productId = productId;
            }

            public Uri UpdateBridgeUrl { get; }

            public bool IsEnabled { get; }

            public UpdateBridgeCommand CreateRequestCommand() => new UpdateBridgeCommand
            {
                ApiVersion = 1,
                Method = "getUpdateUrl",
                CommandParams = new SpotlightCommandParams { ProductId = _productId, ProductVersion = "5.0.0", ProductLanguage = "en-US", LicenseNumber = string.Empty, OsVersion = "10.0.19045" }
            };
        }

        private sealed class Updates : IUpdateInfoProvider
        {
            private readonly UpdateInfo[] _updates;
            public Updates(UpdateInfo[] updates) => _updates = updates;
            public IReadOnlyCollection<UpdateInfo> Get() => _updates;
            public IReadOnlyCollection<UpdateInfo> GetCached() => _updates;
        }

        private sealed class Prerequisites : IInstallationPrerequisites
        {
            private readonly bool _allowed;
            public Prerequisites(bool allowed) => _allowed = allowed;
            public bool InstallAsked { get; private set; }
            public bool CanCheckForUpdates() => _allowed;
            public bool CanInstallUpdates(ISingleInstance updaterInstance)
            {
                InstallAsked = true;
                return _allowed;
            }
        }

        private sealed class Info : IUpdaterInfo
        {
            public Maybe<Version> Version => new Version(5, 0, 0);
        }

        private sealed class Services : IUpdaterServiceContextFactory
        {
            public IUpdaterServiceContext Create() => throw new InvalidOperationException("No installation in these tests.");
        }

        private sealed class TestEnvironment : IEnvironment
        {
            private readonly string[] _args;

            public TestEnvironment(bool interactive, params string[] args)
            {
                UserInteractive = interactive;
                _args = args;
            }

            public string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);
            public string GetWindowsFolder() => string.Empty;
            public string GetEnvironmentVariable(string variable) => Environment.GetEnvironmentVariable(variable);
            public string[] GetCommandLineArgs() => _args;
            public OperatingSystem OsVersion => Environment.OSVersion;
            public OperatingSystemPlatform OsPlatform => default;
            public int? UpdateBuildRevision => null;
            public bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;
            public bool UserInteractive { get; }
        }
    }
}
