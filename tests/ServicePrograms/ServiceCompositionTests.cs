extern alias service;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Oxygen.Common;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Services;
using service::Dalrotia.Spotlight.Service;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Core.Services.TradeCompliance;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Database.PersistentData;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services;
using DryIoc;
using DryIocAttributes;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// The service's container as the service builds it (ServiceRunner with its ContainerFactory and
    /// its list of assemblies from bin/).
    /// </summary>
    public class ServiceCompositionTests
    {
        private static readonly string[] LoadedFiles =
        {
            "ProductLabel.dll", "Dalrotia.Spotlight.Service.exe", "Common.Communication.dll", "Common.Telemetry.dll",
            "Service.Core.dll", "Common.Utils.dll", "Service.Licensing.dll", "Common.Messaging.dll",
            "Service.Plugin.Antivirus.dll", "Plugin.Firewall.Common.dll", "Service.Plugin.PasswordManager.dll",
            "Service.Plugin.SoftwareUpdater.dll", "Service.Plugin.SystemSpeedup.dll", "Service.Plugin.Vpn.dll",
            "Service.Plugin.PrivacyPal.dll", "Service.Plugin.Firewall.dll", "Service.Plugin.Ncp.dll",
            "Service.Plugin.Ncp.Interface.dll", "Service.Plugin.GameBooster.dll", "Service.Plugin.SecureBrowser.dll",
            "Backends.dll", "Service.Database.dll", "Dalrotia.Oxygen.Common.dll", "Dalrotia.Oxygen.Ncp.dll",
            "Dalrotia.Oxygen.StatReporter.dll", "Dalrotia.Oxygen.MtsClient.dll", "Dalrotia.Oxygen.Spoc.dll",
            "Dalrotia.Oxygen.JSInterpreter.dll", "Dalrotia.Common.Crypto.dll", "Dalrotia.Common.JWT.dll",
            "Dalrotia.Common.ZipArchive.dll", "Dalrotia.Common.Utils.dll",
            // ProductDefinitions.CustomAssemblies of the product label
            "Service.ConnectServicesClient.dll", "Service.Plugin.Antivirus.Legacy.dll"
        };

        private static readonly Lazy<IContainer> Container = new Lazy<IContainer>(() => new ServiceContainer().Container);

        [Fact]
        public void Every_export_of_the_loaded_assemblies_registers_and_every_module_ran()
        {
            var container = Container.Value;
            var missing = LoadedFiles
                .Select(file => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))
                .SelectMany(LoadableClasses)
                .SelectMany(type => type.GetCustomAttributes<ExportExAttribute>(false)
                    .Select(export => (type, contract: export.ContractType ?? type, key: export.ContractKey)))
                .Where(export => !container.IsRegistered(export.contract.IsGenericType && export.contract.ContainsGenericParameters
                    ? export.contract.GetGenericTypeDefinition() : export.contract, export.key))
                .Select(export => $"{export.type} as {export.contract} {export.key}")
                .ToList();
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));

            var modules = container.ResolveMany<IModule>().Select(module => module.GetType()).ToList();
            Assert.Contains(modules, type => type.Name == "SystemSpeedupModule");
            Assert.Contains(modules, type => type.Name == "VpnModule");
            // what the system speedup module registers
            Assert.True(container.IsRegistered(typeof(IOptimizerScannerService), WorkerTaskId.Optimizer));
        }

        [Fact]
        public void The_plug_ins_answer_their_contracts_with_their_own_classes()
        {
            var container = Container.Value;
            HashSet<string> Implementations<T>() => container.GetServiceRegistrations()
                .Where(r => r.ServiceType == typeof(T)).Select(r => r.ImplementationType?.Name).ToHashSet();

            Assert.Superset(new HashSet<string>
            {
                "JunkSmartScannerResolver", "RegistryScannerResolver", "StartupScannerResolver", "CookiesScannerResolver", "PrivacyScannerResolver",
                "CredentialsScannerResolver", "IdentityAssistantScannerResolver", "VpnScanResolver", "ScannerResolverProxy", "DalrotiaFirewallIssueScannerResolver"
            }, Implementations<IIssueScannerResolver>());
            Assert.Superset(new HashSet<string> { "NcpServiceHost", "ProfileResourceProvider", "AcnsConnectionManager", "FirewallWelcomePageStarter" },
                Implementations<IManagedService>());
            Assert.Superset(new HashSet<string>
            {
                "DisplayNotificationMessageHandler", "PerformOperationMessageHandler", "ScheduleTaskMessageHandler", "LicenseMessageHandler", "AccountMessageHandler"
            }, Implementations<IMessageHandler>());
            Assert.Superset(new HashSet<string> { "NcpStartupExecutor", "NcpExecutor", "DailyNcpEventSender", "SwuScanExecutor", "SwuUpdateExecutor" },
                Implementations<ISchedulerExecutor>());
            Assert.Superset(new HashSet<string> { "AppRulesNotificationProvider", "IpNotificationsProvider", "IpRulesNotificationProvider" },
                Implementations<INotificationProvider>());
            Assert.Superset(new HashSet<string> { "AppRulesNotificationActionHandler", "IntruderProtectionMultipleDetectionActionHandler" },
                Implementations<INotificationActionHandler>());
            Assert.IsType<HttpCachingPolicy>(container.Resolve<ICacheExpirationPolicy<CachedPayload>>());
            Assert.IsType<OxygenHttpClient>(container.Resolve<IOxygenHttpClient>());

            // The user agent provider got the one configuration singleton that the host sets up.
            var configuration = container.Resolve<IOxygenConfiguration>();
            configuration.ProductName = "Spotlight";
            configuration.ProductVersion = "1.2";
            Assert.StartsWith("Spotlight/1.2/Win/", container.Resolve<IUserAgentProvider>().UserAgent);
        }

        [Fact]
        public void The_VPN_connect_feature_is_compliant_as_the_VPN_country_verifier_finds_the_country()
        {
            // The country as the backend gave it, which the service keeps and reads first when it starts
            // (the backend itself, https on the product's domains, is out of reach here).
            Container.Value.Resolve<ICountryInfoCache>().Update(new CountryInfo(false, new RegionInfo("NL")));
            Container.Value.Resolve<ISecureDatabaseService>().Flush();
            try
            {
                using var service = new ServiceContainer();
                Assert.Equal(TradeComplianceStatus.Compliant,
                    service.Container.Resolve<IFeatureTradeComplianceStatusProvider>().GetStatus(VpnFeature.Connect).Value);
            }
            finally
            {
                Container.Value.Resolve<ISecurePersistentData>().Delete("TradeCompliance", "CountryInfo");
                Container.Value.Resolve<ISecureDatabaseService>().Flush();
            }
        }

        [Fact]
        public void What_the_console_application_context_starts_resolves_with_all_its_dependencies()
        {
            var container = Container.Value;
            var failures = new List<string>();

            void Check(string what, Func<object> resolve)
            {
                try
                {
                    Assert.NotNull(resolve());
                }
                catch (Exception e) when (!IsWindowsCall(e))
                {
                    failures.Add($"{what}: {Root(e).Message}");
                }
                catch (Exception)
                {
                    // a Windows call reached in a constructor: everything before it resolved
                }
            }

            Check(nameof(ServiceHost), () => container.Resolve<ServiceHost>());
            Check(nameof(ISmartScanner), () => container.Resolve<ISmartScanner>());
            Check(nameof(IWindowsUserSessionChangeDispatcher), () => container.Resolve<IWindowsUserSessionChangeDispatcher>());
            Check(nameof(IFirewallServiceHost), () => container.Resolve<IFirewallServiceHost>());
            Check(nameof(ISoftwareUpdaterServiceHost), () => container.Resolve<ISoftwareUpdaterServiceHost>());
            CheckEach<IEarlyStartService>(container, Check);
            CheckEach<IManagedService>(container, Check);
            CheckEach<IStartupMigration>(container, Check);
            CheckEach<ISessionChangedHandler>(container, Check);

            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }

        /// <summary>Each registered implementation on its own, the way the lazy lists of the start-stop manager take them.</summary>
        private static void CheckEach<T>(IContainer container, Action<string, Func<object>> check)
        {
            var lazies = container.Resolve<IEnumerable<Lazy<T>>>().ToList();
            Assert.NotEmpty(lazies);
            for (var i = 0; i < lazies.Count; i++)
            {
                var lazy = lazies[i];
                check($"{typeof(T).Name} #{i}", () => lazy.Value);
            }
        }

        internal static IEnumerable<Type> LoadableClasses(Assembly assembly) =>
            LoadedTypes(assembly).Where(type =>
            {
                try
                {
                    return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(ExportExAttribute), false);
                }
                catch (TypeLoadException)
                {
                    return false;
                }
            });

        internal static Type[] LoadedTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null).ToArray();
            }
        }

        private static Exception Root(Exception e)
        {
            while ((e is TargetInvocationException || e is TypeInitializationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }

            return e;
        }

        private static bool IsWindowsCall(Exception e) => Root(e) is DllNotFoundException || Root(e) is EntryPointNotFoundException;
    }
}
