using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Antivirus.ContextMenu.Epp;
using Antivirus.ContextMenu.EventLog;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.UI.Application;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using DryIoc;
using Moq;
using Prism.DryIoc;
using Xunit;
using ExplorerMenu = Antivirus.ContextMenu.ContextMenu;

namespace Spotlight.Tests.UiPrograms
{
    /// <summary>
    /// What the main window's start reads from its assemblies as WPF would: the resource dictionary
    /// each module merges and the views' regions (the BAML in the assembly's .g.resources), and the
    /// command-line actions its plug-ins register for what the other programs start it with.
    /// </summary>
    [Collection(UiAssemblyTypesCollection.Name)]
    public class MainWindowStartTests
    {
        [Fact]
        public void EachModuleTheMainWindowNames_FindsItsResourceDictionaryAtItsResourcesPath()
        {
            var paths = new ModuleProvider().Modules.Select(name => Type.GetType(name, true))
                .Where(typeof(ModuleBase).IsAssignableFrom)
                .Select(type => (Uri)type.GetProperty("ResourcesPath", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(FormatterServices.GetUninitializedObject(type)))
                .ToList();

            Assert.Equal(8, paths.Count);
            Assert.All(paths, path =>
            {
                // "/UI.Plugin.Vpn;component/UiResources.xaml" is the resource "uiresources.baml" of UI.Plugin.Vpn.
                var parts = path.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
                Assert.Contains(Path.ChangeExtension(parts[1], ".baml").ToLowerInvariant(), Baml(parts[0]).Keys);
            });
        }

        [Fact]
        public void TheSmartScanDashboard_HostsTheRegionTheDashboardModulePutsTheBannerIn()
        {
            Assert.Contains("DashboardBannerRegion", Baml("UI.Plugin.Dashboard")["src/views/smartscan/smartscandashboard.baml"]);
        }

        /// <summary>
        /// The service's launcher, the context menu and the message windows start the main window with
        /// actions; each has a command-line action in the main window's container (its plug-ins'
        /// exports and what its modules register), but the start switches that the window reads itself.
        /// </summary>
        [Fact]
        public void EveryActionTheProgramsStartTheMainWindowWith_HasACommandLineActionThere()
        {
            // The service's launcher, each of its starts.
            var sent = new List<string>();
            var impersonate = new Mock<IImpersonate>();
            impersonate.Setup(i => i.StartInActiveSession(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()))
                .Callback<string, string, bool>((_, command, __) => sent.AddRange(Regex.Matches(command.Split(new[] { ProductDefinitions.MainUiPath }, StringSplitOptions.None)[1], "\"(/[^\"]*)\"")
                    .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value)))
                .Returns(1);
            var launcher = new UiLauncher(impersonate.Object);
            foreach (var method in typeof(UiLauncher).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                method.Invoke(launcher, method.GetParameters().Select(p => p.ParameterType == typeof(Uri) ? new Uri("https://www.dalrotia.com/") : (object)"x").ToArray());
            }
            launcher.StartHiddenSmartScan();
            var hiddenScan = sent.Skip(sent.Count - 2).ToList();

            // The context menu's click.
            var process = new Mock<global::Antivirus.ContextMenu.Process.IProcess>();
            process.Setup(p => p.Start(It.IsAny<string>(), It.IsAny<string>())).Callback<string, string>((_, arguments) => sent.Add(arguments));
            var epp = new Mock<IEpp>();
            epp.Setup(e => e.IsEppInstalled).Returns(true);
            var menu = new ExplorerMenu(global::Antivirus.ContextMenu.Culture.Culture.Instance, global::Antivirus.ContextMenu.FileAccess.FileAccess.Instance, process.Object,
                new Mock<IEventLog>().Object, global::Antivirus.ContextMenu.CurrentThread.CurrentThread.Instance, epp.Object);
            menu.Initialize(new[] { "a.txt" });
            menu.QueryContextMenu().Items[0].PerformClick();
            File.Delete(Path.Combine(Path.GetTempPath(), sent.Last().Split('=')[1]));

            // The smart scan message's details (the messaging logic, which sends /Activate, does not load here).
            var processStarter = new Mock<IProcessStarter>();
            processStarter.Setup(p => p.StartAndForgetSigned(It.IsAny<string>(), It.IsAny<string>())).Callback<string, string>((_, arguments) => sent.Add(arguments));
            new SmartScanInProgressViewModel(new Mock<IWindowPositioner>().Object, null, new Mock<IPeriodicTimer>().Object, processStarter.Object)
                .ShowDetailsCommand.Execute(null);

            var container = UiAppContainer.Build(MainWindowCompositionTests.Assemblies, _ => { });
            foreach (var module in new ModuleProvider().Modules.Select(name => Type.GetType(name, true)))
            {
                try
                {
                    ((Prism.Modularity.IModule)FormatterServices.GetUninitializedObject(module)).RegisterTypes(new DryIocContainerExtension(container));
                }
                catch (FileNotFoundException e) when (e.FileName.StartsWith("Presentation"))
                {
                    // Mono has no WPF: what a module registers before its first WPF type stands.
                }
            }
            var actions = container.GetServiceRegistrations().Where(r => r.ServiceType == typeof(ICommandLineAction)).Select(r => r.ImplementationType).ToList();
            var handled = actions.Select(type => ((ICommandLineAction)FormatterServices.GetUninitializedObject(type)).ActionId).ToList();

            var names = sent.Select(argument => argument.Substring(1).Split('=')[0]).Distinct().ToList();
            Assert.All(names, name => Assert.True(Enum.IsDefined(typeof(CommandLineActionId), name), name));
            // Activate and StartHidden the window reads itself (ActivateCommandHandler, ApplicationStateFeed).
            Assert.Empty(names.Select(name => (CommandLineActionId)Enum.Parse(typeof(CommandLineActionId), name))
                .Except(new[] { CommandLineActionId.Activate, CommandLineActionId.StartHidden }).Except(handled));
            // The hidden smart scan starts the window hidden.
            Assert.Equal(ApplicationState.Hidden, new ApplicationStateFeed(MainWindowCommandLineTests.Environment(hiddenScan.Prepend("App.exe").ToArray())).CurrentState);
            // An action a plug-in implements is registered as one.
            Assert.Empty(MainWindowCompositionTests.Assemblies.SelectMany(file => UiAppContainer.LoadableTypes(Load(file)))
                .Where(type => !type.IsAbstract && typeof(ICommandLineAction).IsAssignableFrom(type)).Except(actions));
        }

        private static Assembly Load(string file) => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));

        /// <summary>
        /// The compiled XAML of an assembly by resource name, its strings readable as UTF-8.
        /// </summary>
        private static Dictionary<string, string> Baml(string assemblyName)
        {
            var baml = new Dictionary<string, string>();
            using (var reader = new ResourceReader(Load(assemblyName + ".dll").GetManifestResourceStream(assemblyName + ".g.resources")))
            {
                var entries = reader.GetEnumerator();
                while (entries.MoveNext())
                {
                    reader.GetResourceData((string)entries.Key, out _, out var data);
                    baml[(string)entries.Key] = Encoding.UTF8.GetString(data);
                }
            }
            return baml;
        }
    }
}
