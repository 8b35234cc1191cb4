using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.Crypto;
using Dalrotia.Spotlight.Service.Plugin.Crypto.GPU;
using Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Internal;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Pricing;
using Dalrotia.Spotlight.Service.Plugin.Crypto.Telemetry;
using Moq;
using Xunit;

namespace Spotlight.Tests.CryptoService
{
    public class CryptoServiceTests
    {
        [Fact]
        public void APausedMinerComesBackWhenItsPauseEnds_EvenAcrossARestart()
        {
            var settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());
            var now = new DateTime(2026, 3, 2, 10, 0, 0);
            var clock = new Mock<IClock>();
            clock.Setup(c => c.Now).Returns(() => now);
            var timer = new Mock<IOneShotTimer>();
            var reenabled = 0;
            PauseMinerLogic Start()
            {
                var logic = new PauseMinerLogic(settings, clock.Object, timer.Object);
                logic.OnReenable += () => reenabled++;
                logic.Initialize();
                return logic;
            }

            Start().Pause(TurnOffMode.FourHours);
            timer.Verify(t => t.Start(TimeSpan.FromHours(4)));
            now = now.AddHours(1);
            Start();
            timer.Verify(t => t.Start(TimeSpan.FromHours(3)));
            Assert.Equal(0, reenabled);
            now = now.AddHours(4);
            Start();
            Assert.Equal(1, reenabled);
            Assert.Equal(DateTime.MinValue, settings.Read(SettingsSections.AviScan, "Reenable", DateTime.Now));

            Start().Pause(TurnOffMode.UntilRestart);
            Start();
            Assert.Equal(2, reenabled);
            Start().Pause(TurnOffMode.Forever);
            Start();
            Assert.Equal(2, reenabled);
        }

        [Fact]
        public void ALaterPauseReplacesTheEarlierOne_SoItsTimerDoesNotBringTheMinerBack()
        {
            var settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());
            var clock = new Mock<IClock>();
            clock.Setup(c => c.Now).Returns(new DateTime(2026, 3, 2, 10, 0, 0));
            var timer = new Mock<IOneShotTimer>();
            var running = false;
            timer.Setup(t => t.Start(It.IsAny<TimeSpan>())).Callback(() => running = true);
            timer.Setup(t => t.Stop()).Callback(() => running = false);
            void AnHourPasses()
            {
                if (running)
                {
                    running = false;
                    timer.Raise(t => t.Elapsed += null, EventArgs.Empty);
                }
            }
            var logic = new PauseMinerLogic(settings, clock.Object, timer.Object);
            var reenabled = 0;
            logic.OnReenable += () => reenabled++;
            logic.Initialize();

            logic.Pause(TurnOffMode.Hour);
            logic.Pause(TurnOffMode.Forever);
            AnHourPasses();
            Assert.Equal(0, reenabled);

            logic.Pause(TurnOffMode.Hour);
            logic.Pause(TurnOffMode.UntilRestart);
            AnHourPasses();
            Assert.Equal(0, reenabled);

            logic.Pause(TurnOffMode.Hour);
            AnHourPasses();
            Assert.Equal(1, reenabled);
        }

        [Fact]
        public void TheHeartbeatReportsWhetherTheRegisteredMinerIsOn()
        {
            var miner = new Mock<ICryptoMinerServiceHost>();
            miner.Setup(m => m.IsSupported()).Returns(new DefaultResponse<bool>(true));
            miner.Setup(m => m.IsRegistered()).Returns(new DefaultResponse<bool>(true));
            miner.Setup(m => m.IsEnabled()).Returns(new DefaultResponse<bool>(true));
            object MinerOn() => new HeartbeatCryptoPropertiesProvider(miner.Object).GetProperties().Single(p => p.Key == "dalrotia_crypto_on").Value;

            Assert.Equal("enabled", MinerOn());
            miner.Setup(m => m.IsEnabled()).Returns(new DefaultResponse<bool>(false));
            Assert.Equal("disabled", MinerOn());
            miner.Setup(m => m.IsRegistered()).Returns(new DefaultResponse<bool>(false));
            Assert.Equal("not registered", MinerOn());
        }

        [Fact]
        public async Task PricesAreAskedForTheCurrencyAndReadFromTheRateMap()
        {
            var http = new Mock<IHttpClient>();
            http.Setup(h => h.GetAsync(It.IsAny<Uri>())).ReturnsAsync(@"{""symbol"":""BTC"",""conversionRateMap"":{""USD"":64000.5,""EUR"":""59000""}}");
            var url = Mock.Of<IPricingUrl>(u => u.Path == new Uri("http://localhost/prices"));

            var rates = (await new Pricing(http.Object, url).GetExchangeRatesAsync("BTC")).ToList();

            http.Verify(h => h.GetAsync(new Uri("http://localhost/prices?symbol=BTC")));
            Assert.Equal(new[] { ("USD", "BTC", 64000.5), ("EUR", "BTC", 59000d) }, rates.Select(r => (r.Currency, r.CurrencyToCompare, r.Rate)));
        }

        [Fact]
        public void AccountAndRigPerformanceUrlsUseTheEnvironmentsDomain()
        {
            var environment = Mock.Of<ICryptoEnvironmentProvider>(e => e.Domain == "https://int.example");
            var account = new SelsarexAccountId("g");

            Assert.Equal(new Uri("https://int.example/perf/api/mining/user/g/rigs"), new PerformanceAccountUrl(environment).AllRigsPath(account));
            Assert.Equal(new Uri("https://int.example/perf/api/mining/user/g/rig/r"), new PerformanceRigUrl(environment).Path(account, new RigId("r")));
        }

        [Fact]
        public void GpuCounterInstanceNamesAreTakenApart()
        {
            var parser = new GpuInstanceParser();
            const string instance = "pid_1234_luid_0x0_0x1F2_phys_0_eng_3_engtype_3D";

            Assert.Equal("1234", parser.GetPart(instance, GpuInstancePart.Pid).ValueOrThrow("pid"));
            Assert.Equal("0x1F2", parser.GetPart(instance, GpuInstancePart.LuidLowPart).ValueOrThrow("luid"));
            Assert.Equal("engtype_3D", parser.GetPart(instance, GpuInstancePart.EngType).ValueOrThrow("type"));
        }

        [Fact]
        public void StoppingTheGpuMonitorWaitsForARunningTick_SoNoCounterIsReleasedWhileItIsRead()
        {
            var events = new List<string>();
            var inTick = new ManualResetEventSlim();
            var goOn = new ManualResetEventSlim();
            var ticking = false;
            var counter = new Mock<IGpuPerformanceCounter>();
            counter.Setup(c => c.GetValue()).Returns(() =>
            {
                if (ticking) { inTick.Set(); goOn.Wait(5000); lock (events) events.Add("read"); }
                return 5;
            });
            counter.Setup(c => c.Release()).Callback(() => { lock (events) events.Add("release"); });
            var factory = new Mock<IGpuPerformanceCounterFactory>();
            factory.Setup(f => f.GetInstanceNames()).Returns(new[] { "pid_1_luid_0x0_0x1_phys_0_eng_0_engtype_3D" });
            factory.Setup(f => f.CreateCounter(It.IsAny<string>(), It.IsAny<string>())).Returns(counter.Object);
            var information = new Mock<IGpuInstanceInformation>();
            information.Setup(i => i.GetInformation(It.IsAny<string>())).Returns(Maybe.Some(new GpuInstanceInformationData { Pid = 1 }));
            var timer = new Mock<IPeriodicTimer>();
            var monitor = new GpuMonitor(timer.Object, factory.Object, information.Object);
            monitor.UsageChanged += (s, e) => { };
            monitor.Start(TimeSpan.FromSeconds(1), new List<IGpuMonitorFilter>());
            ticking = true;

            var tick = Task.Run(() => timer.Raise(t => t.Elapsed += null, timer.Object, EventArgs.Empty));
            Assert.True(inTick.Wait(5000));
            var stop = Task.Run(() => monitor.Stop());
            stop.Wait(300);
            goOn.Set();

            Assert.True(Task.WaitAll(new Task[] { tick, stop }, 5000));
            Assert.Equal(new[] { "read", "release" }, events);
        }
    }
}
