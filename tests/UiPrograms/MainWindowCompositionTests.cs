using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.StartPage;
using Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Services;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIoc;
using Moq;
using Xunit;

namespace Spotlight.Tests.UiPrograms
{
    /// <summary>
    /// The main window's container as its App builds it: the objects it registers itself, then the
    /// exports of the assemblies it lists by file name (here their types that load without WPF).
    /// </summary>
    [Collection(UiAssemblyTypesCollection.Name)]
    public class MainWindowCompositionTests
    {
        internal static readonly string[] Assemblies =
        {
            "ProductLabel.dll", "Dalrotia.Spotlight.UI.Application.exe", "Common.Utils.dll", "Common.Communication.dll",
            "Common.Telemetry.dll", "UI.Common.dll", "Dalrotia.Common.Utils.dll", "Dalrotia.Common.Crypto.dll", "Dalrotia.Common.JWT.dll",
            "Dalrotia.Common.ZipArchive.dll", "UI.Resources.dll", "UI.ViewModels.dll", "UI.Views.dll", "Backends.dll",
            "UI.Plugin.Dashboard.dll", "UI.Plugin.Vpn.dll", "UI.Plugin.Antivirus.dll", "UI.Plugin.GameBooster.dll",
            "UI.Plugin.BrowserSafety.dll", "UI.Plugin.PasswordManager.dll", "UI.Plugin.SecureBrowser.dll", "UI.Plugin.SoftwareUpdater.dll",
            "UI.Plugin.SystemSpeedup.dll", "UI.Plugin.PrivacyPal.dll", "UI.Plugin.Firewall.dll", "UI.Plugin.Inbox.dll",
            "Plugin.Firewall.Common.dll", "Dalrotia.Oxygen.Common.dll", "Dalrotia.Oxygen.JSInterpreter.dll", "Dalrotia.Oxygen.MtsClient.dll",
            "Dalrotia.Oxygen.Ncp.dll", "Dalrotia.Oxygen.StatReporter.dll"
        };

        [Fact]
        public void TheServicesOfTheStartAndTheirPages_Resolve()
        {
            var container = MainWindowContainer();

            // One answer each, none left unregistered or twice registered.
            Assert.IsType<ClientIssueTypeProvider>(container.Resolve<IIssueTypeProvider>());
            Assert.NotNull(container.Resolve<IIssueDetailServiceClient>());
            Assert.NotNull(container.Resolve<IUserInfoServiceClient>());
            Assert.NotNull(container.Resolve<IDeferredCommunicationExecutionStrategy>());
            Assert.NotNull(container.Resolve<IEndpointProtectionInfo>());
            Assert.Same(container.Resolve<ICurrentUserSettings>(), container.Resolve<IUserSettings>());
            Assert.Single(container.GetServiceRegistrations(), r => r.ServiceType == typeof(ISmartScanDashboard));
            Assert.Contains(container.ResolveMany<IStartPageVariantLogic>(), logic => logic is IWelcomePageActivateAvIsecLogic);
            // What the embedded browser takes besides the WebView2 control.
            Assert.All(new[] { typeof(IDragDropState), typeof(IEmbeddedBrowserDropTarget), typeof(IEmbeddedBrowserSettings), typeof(IInvokeMethodHelper),
                typeof(IJavaScriptHostObjectAdapterGenerator) }, contract => Assert.NotNull(container.Resolve(contract)));
        }

        [Fact]
        public void TheSecurityPagesOfThePlugIns_StandInTheSettingsTree()
        {
            var container = MainWindowContainer();

            var pages = container.Resolve<ISettingsPagesInfoContainer>();

            Assert.Equal(new[] { "ProtectionOptions", "VirusScan", "SoftwareUpdater" }, pages.GetSubPages("Security").Select(p => p.Key));
            Assert.Equal(new[] { "Rtp", "WebProtection", "ThreatCategories" }, pages.GetSubPages("ProtectionOptions").Select(p => p.Key));
            Assert.Equal(new[] { "General", "Security", "Privacy" }, pages.GetSubPages().Select(p => p.Key).Take(3));
        }

        [Fact]
        public void EveryCategoryOfAPage_HasItsBasePage()
        {
            // The navigation service shows a dashboard's category by the page of its name (SmartScan: SmartScanViewModel).
            var types = MainWindowContainer().GetServiceRegistrations().Select(r => r.ImplementationType).Where(type => type != null).ToList();

            Assert.All(types.Select(type => type.GetCustomAttribute<NavigationAttribute>()?.Category).Where(category => category?.HasValue() == true),
                category => Assert.Contains(types, type => type.Name == category.Value.ValueOrDefault() + "ViewModel"));
        }

        [Fact]
        public void EveryCommandAQuickActionDispatches_HasItsAppCommand()
        {
            // The dispatcher runs the IAppCommands whose Name is the one dispatched; names read from the IL, as WPF does not run here.
            var registrations = MainWindowContainer().GetServiceRegistrations().ToList();
            var commands = registrations.Where(r => r.ServiceType == typeof(IAppCommand)).SelectMany(r => Strings(r.ImplementationType.GetProperty("Name").GetMethod, "get_Name"));
            var dispatched = registrations.Where(r => r.ServiceType.Name == "IQuickAction").Select(r => r.ImplementationType).Distinct()
                .SelectMany(type => type.GetNestedTypes(BindingFlags.NonPublic).Append(type))
                .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                .SelectMany(method => Strings(method, "get_AppCommandName"))
                .ToList();

            Assert.Contains("FindOutdatedDriversCommand", dispatched);
            Assert.Empty(dispatched.Except(commands));
        }

        /// <summary>
        /// The string last loaded before each call of DispatchAsync in a method, or before each return of the getter named.
        /// </summary>
        private static IEnumerable<string> Strings(MethodInfo method, string getter)
        {
            string last = null;
            foreach (var (code, il, operand) in PageViewTests.Instructions(method))
            {
                if (code == OpCodes.Ldstr)
                {
                    last = method.Module.ResolveString(BitConverter.ToInt32(il, operand));
                }
                else if (code == OpCodes.Ret && method.Name == getter
                         || code == OpCodes.Callvirt && method.Module.ResolveMethod(BitConverter.ToInt32(il, operand)).Name == "DispatchAsync")
                {
                    yield return last;
                }
            }
        }

        internal static IContainer MainWindowContainer() => UiAppContainer.Build(Assemblies, container =>
        {
            container.RegisterInstance(typeof(ITranslator), new Mock<ITranslator>().Object);
            container.RegisterInstance(typeof(IProcessAccess), new Mock<IProcessAccess>().Object);
            container.Register<INativeBridge, NativeBridge>(Reuse.Transient);
        });
    }
}
