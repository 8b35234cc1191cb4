using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Telemetry;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.UAC;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Utils;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DynamicData;
using Moq;
using Xunit;

namespace Spotlight.Tests.FirewallUi
{
    // The firewall plug-in of the main window on the firewall state, networks and rules the
    // firewall service reports (through IFirewallModel) and the answers the user gives.
    public class FirewallUiTests
    {
        private readonly Mock<IFirewallModel> _model = new Mock<IFirewallModel>();
        private readonly Mock<IMessageBox> _messageBox = new Mock<IMessageBox>();
        private readonly Mock<ITranslator> _translator = new Mock<ITranslator>();
        private readonly ITelemetryServiceClient _telemetry = new Mock<ITelemetryServiceClient>().Object;
        private Action<ModalDialogResultEventArgs> _answer;

        public FirewallUiTests()
        {
            _translator.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            _translator.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key);
            _messageBox.Setup(m => m.Show(It.IsAny<IViewModel>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<ModalDialogResultEventArgs>>()))
                .Callback((IViewModel vm, string message, string content, Action<ModalDialogResultEventArgs> onClose) => _answer = onClose);
            _messageBox.Setup(m => m.Show(It.IsAny<IViewModel>(), It.IsAny<Action<ModalDialogResultEventArgs>>()))
                .Callback((IViewModel vm, Action<ModalDialogResultEventArgs> onClose) => _answer = onClose);
        }

        [Fact]
        public void Tile_OpensTheIntegratedPagesWithTheFeature_OtherwiseTheWindowsFirewall()
        {
            var features = new Mock<IReadOnlyProductFeatureSet>();
            var pages = new Mock<ICommand>().Object;
            var windows = new Mock<IOpenWindowsFirewallCommand>().Object;
            var navigation = new Mock<INavigationCommandFactory>();
            navigation.Setup(n => n.Create<FirewallProxyViewModel>()).Returns(pages);
            var windowsFactory = new Mock<IFactory<IOpenWindowsFirewallCommand>>();
            windowsFactory.Setup(f => f.Create()).Returns(windows);
            var commands = new OpenFirewallCommandFactory(features.Object, navigation.Object, windowsFactory.Object);

            Assert.Same(windows, new FirewallTile(commands).Command);
            features.Setup(f => f.Contains("IntegratedFirewall")).Returns(true);
            Assert.Same(pages, new FirewallTile(commands).Command);

            // The SDK pages need both features and the protection SDK.
            var sdk = new Mock<IEndpointProtectionInfo>();
            var info = new FirewallInfo(features.Object, sdk.Object);
            features.Setup(f => f.Contains("IntegratedFirewallSdk")).Returns(true);
            Assert.False(info.IsIntegratedSdk);
            sdk.Setup(s => s.IsProtectionSdkInstalled).Returns(true);
            Assert.True(info.IsIntegratedSdk);
        }

        [Fact]
        public void NetworkProfile_ListsTheConnectedNetworkFirst_AndSetsTheChosenProfile()
        {
            var networks = new SourceCache<Network, Guid>(n => n.NetworkId);
            var status = new BehaviorSubject<bool?>(true);
            _model.Setup(m => m.NetworksFeed).Returns(networks.Connect());
            _model.Setup(m => m.StatusFeed).Returns(status);
            var uac = new Mock<IUserAccountControl>();
            var page = new FirewallFreeSdkStatusViewModel(_telemetry, _translator.Object, new Mock<INavigationService>().Object,
                new Mock<IFirewallUpsellFlow>().Object, uac.Object, new Mock<IFirewallProxyViewModel>().Object, _model.Object, Scheduler.Immediate);
            var home = new Network { NetworkId = Guid.NewGuid(), Name = "Home", Category = NetworkCategory.Private };
            networks.AddOrUpdate(new[] { new Network { NetworkId = Guid.NewGuid(), Name = "Airport" }, home, new Network { NetworkId = Guid.NewGuid(), Name = "Cafe", IsConnected = true } });

            Assert.Equal(new[] { "Cafe", "Airport", "Home" }, page.WindowsFirewallItems.Select(n => n.Name));
            Assert.Equal("FirewallSdkFreeNetworkStatusConnected", page.WindowsFirewallItems[0].StatusText);
            var item = page.WindowsFirewallItems.Single(n => n.Name == "Home");
            item.Category = NetworkCategory.Public;
            page.SetNetworkProfileCommand.Execute(item);
            _model.Verify(m => m.SetNetworkCategory(home.NetworkId, NetworkCategory.Public));

            // Turning the Windows firewall off needs elevation.
            Assert.True(page.IsWindowsFirewallActive);
            uac.Setup(u => u.ConfirmElevation()).Returns(true);
            page.ToggleWindowsFirewallCommand.Execute(null);
            _model.Verify(m => m.TurnOff());
        }

        [Fact]
        public void AppRules_ChangesApplyWithoutConfirmationForTrustedAppsOrBlocking_AndRefusedChangesGoBack()
        {
            var dialog = new Mock<IAddAppRuleViewModel>();
            var proxy = new Mock<IFirewallProxyViewModel>();
            var handler = new AppRuleActionHandler(_model.Object, proxy.Object, dialog.Object,
                new Mock<IFactory<AllowAppConfirmationViewModel>>().Object, new Mock<IFactory<RemoveAppRuleViewModel>>().Object,
                new Mock<IFactory<ClearRulesViewModel>>().Object, _messageBox.Object, new Mock<IFirewallTelemetry>().Object, _translator.Object);
            var trusted = new AppRuleItemViewModel(new Rule("r1", RuleAction.Block, "Browser", @"C:\browser.exe", TrustLevel.Trusted, default(AppCategory)), _translator.Object);
            _model.Setup(m => m.UpdateRule("r1", RuleAction.Allow)).Returns(true);

            trusted.RuleActionState.Value = RuleAction.Allow;
            handler.UpdateCommand.Execute(trusted);
            _model.Verify(m => m.UpdateRule("r1", RuleAction.Allow));
            Assert.Equal(RuleAction.Allow, trusted.RuleActionState.Value);

            var untrusted = new AppRuleItemViewModel(new Rule("r2", RuleAction.Allow, "Mail", @"C:\mail.exe", TrustLevel.Unknown, default(AppCategory)), _translator.Object);
            untrusted.RuleActionState.Value = RuleAction.Block;
            Assert.False(untrusted.RuleActionState.IsApplied);
            handler.UpdateCommand.Execute(untrusted);
            _model.Verify(m => m.UpdateRule("r2", RuleAction.Block));
            Assert.Equal(RuleAction.Allow, untrusted.RuleActionState.Value);
            Assert.True(untrusted.RuleActionState.IsApplied);

            // The add dialog adds the rule only with an action chosen, then shows the rules list.
            handler.AddCommand.Execute(untrusted);
            dialog.Verify(d => d.Bind("r2", @"C:\mail.exe", "Mail"));
            _answer(new ModalDialogResultEventArgs(ModalDialogResult.Ok));
            _model.Verify(m => m.AddRule(It.IsAny<string>(), It.IsAny<RuleAction>()), Times.Never);
            dialog.Setup(d => d.RuleAction).Returns(RuleAction.Block);
            dialog.Setup(d => d.AppPath).Returns(@"C:\mail.exe");
            _model.Setup(m => m.AddRule(@"C:\mail.exe", RuleAction.Block)).Returns(true);
            _answer(new ModalDialogResultEventArgs(ModalDialogResult.Ok));
            proxy.Verify(p => p.ShowRulesListPage());
        }

        [Fact]
        public void IpRules_AnAddressAlreadyRuledReopensTheDialog_AndANewOneOpensTheList()
        {
            var dialog = new Mock<IAddIpRuleViewModel>();
            dialog.Setup(d => d.IpAddress).Returns("10.0.0.7");
            dialog.Setup(d => d.RuleAction).Returns(RuleAction.Block);
            var proxy = new Mock<IFirewallProxyViewModel>();
            var dispatcher = new Mock<Dalrotia.Spotlight.UI.Common.ViewModels.IUiThreadDispatcher>();
            dispatcher.Setup(d => d.BeginInvoke(It.IsAny<Action>())).Callback((Action a) => a());
            var telemetry = new Mock<Dalrotia.Spotlight.Core.Telemetry.ITelemetry>(MockBehavior.Default) { DefaultValue = DefaultValue.Mock };
            var handler = new IpRuleActionHandler(_model.Object, proxy.Object, dialog.Object, new Mock<IFactory<RemoveAppRuleViewModel>>().Object,
                new Mock<IFactory<ClearRulesViewModel>>().Object, _messageBox.Object, telemetry.Object, _translator.Object, dispatcher.Object);

            handler.AddCommand.Execute(null);
            _model.Setup(m => m.AddIpRule("10.0.0.7", RuleAction.Block)).Returns(AddIpRuleResult.RuleAlreadyAdded);
            _answer(new ModalDialogResultEventArgs(ModalDialogResult.Ok));
            dialog.Verify(d => d.Bind(null, "10.0.0.7", RuleAction.Block, AddIpRuleResult.RuleAlreadyAdded));
            _messageBox.Verify(m => m.Show(dialog.Object, It.IsAny<Action<ModalDialogResultEventArgs>>()), Times.Exactly(2));
            proxy.Verify(p => p.ShowIpRulesListPage(), Times.Never);

            _model.Setup(m => m.AddIpRule("10.0.0.7", RuleAction.Block)).Returns(AddIpRuleResult.Success);
            _answer(new ModalDialogResultEventArgs(ModalDialogResult.Ok));
            proxy.Verify(p => p.ShowIpRulesListPage());
        }

        [Fact]
        public void IpRuleDetails_EachAddDialogVisitOpensTheDialog_AlsoForTheSameRule()
        {
            var rules = new SourceCache<IpRule, string>(r => r.Id);
            rules.AddOrUpdate(new IpRule("r1", "10.0.0.7", DateTime.Now, RuleAction.Auto));
            _model.Setup(m => m.IpRulesFeed).Returns(rules.Connect());
            _model.Setup(m => m.GetIpRuleDetails("r1")).Returns(Maybe<IpRuleDetails>.None);
            var add = new Mock<ICommand>();
            var handler = new Mock<IIpRuleActionHandler>();
            handler.Setup(h => h.AddCommand).Returns(add.Object);
            var page = new FirewallIpRuleDetailsViewModel(_telemetry, _translator.Object, new Mock<Dalrotia.Spotlight.Common.ProductLabel.Interfaces.IProduct>().Object,
                _model.Object, new Mock<IFirewallProxyViewModel>().Object, new Mock<INavigationService>().Object, handler.Object, Scheduler.Immediate);

            page.Bind("r1", DetailsMode.ShowAddDialog);
            page.Bind("r1", DetailsMode.ShowAddDialog);
            add.Verify(c => c.Execute(page), Times.Exactly(2));
        }

        [Fact]
        public void Settings_TurningOnWithoutTheLicenceRunsTheOffer_AndRefusedSettingsGoBack()
        {
            var status = new BehaviorSubject<bool?>(false);
            _model.Setup(m => m.StatusFeed).Returns(status);
            var upsell = new Mock<IFirewallUpsellFlow>();
            upsell.Setup(u => u.IsLicensePurchasedFeed).Returns(Observable.Never<bool>());
            upsell.Setup(u => u.RunAsync(It.IsAny<CancellationToken>())).ReturnsAsync(PurchaseFlowResult.None);
            var commands = new Mock<IAppCommandsDispatcher>();
            var settings = new FirewallSettingsViewModel(_model.Object, _messageBox.Object, upsell.Object, commands.Object, _telemetry,
                _translator.Object, new Mock<IEndpointProtectionInfo>().Object, Scheduler.Immediate);

            settings.SetFirewallStateCommand.Execute(true);
            commands.Verify(c => c.DispatchAsync("ShowSettingsCommand", "Firewall"));
            _model.Verify(m => m.TurnOnEndpointProtectionFirewallAsync(), Times.Never);
            Assert.False(settings.IsFirewallActive);

            upsell.Setup(u => u.RunAsync(It.IsAny<CancellationToken>())).ReturnsAsync(PurchaseFlowResult.Purchased);
            _model.Setup(m => m.TurnOnEndpointProtectionFirewallAsync()).ReturnsAsync(true);
            settings.SetFirewallStateCommand.Execute(true);
            _model.Verify(m => m.TurnOnEndpointProtectionFirewallAsync());

            // A setting the service refuses goes back to the value it holds.
            _model.Setup(m => m.GetSettings()).Returns(Maybe<FirewallSettings>.Some(new FirewallSettings { AutoBlockIntruders = true }));
            settings.OnShowView(null);
            Assert.True(settings.IsAutoBlockIntruders);
            settings.IsAutoBlockIntruders = false;
            settings.SetAutoBlockIntrudersCommand.Execute(false);
            Assert.True(settings.IsAutoBlockIntruders);
        }
    }
}
