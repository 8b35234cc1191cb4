/*
 * Six command classes open firewall pages: all are exported as IAppCommand, and five are also
 * exported as ICommandLineAction under a fixed ActionId. Most ExecuteAsync methods parse the raw
 * parameter string with IAppCommandParameterParser and read one option, "app_path" or "id". If
 * that option is missing they return at once; otherwise they navigate to FirewallProxyViewModel
 * and call a show method on the view model that navigation returns. The two IP-rule commands first
 * ask IFirewallModel to refresh its IP rules. Only ShowFirewallPageCommand marshals its work
 * through the UI dispatcher, and each command returns a task that has already completed.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Services;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Commands
{
    /// <summary>
    /// Opens the firewall from the dashboard by running the factory-made command.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    internal sealed class ShowFirewallPageCommand : IAppCommand
    {
        private readonly INavigationService _navigationService;
        private readonly IUiThreadDispatcher _dispatcher;
        /// <summary>
        /// Built once by the factory in the constructor, so every execution reuses the same command
        /// object.
        /// </summary>
        private readonly System.Windows.Input.ICommand _command;

        public ShowFirewallPageCommand(
            IOpenFirewallCommandFactory commandFactory,
            INavigationService navigationService,
            IUiThreadDispatcher dispatcher)
        {
            _command = commandFactory.Create();
            _navigationService = navigationService;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Name comes from nameof, so renaming the class changes the value this property returns.
        /// </summary>
        public string Name => nameof(ShowFirewallPageCommand);

        public async Task ExecuteAsync(string parameter)
        {
            // Navigation and the WPF command must run on the UI thread; the dashboard is shown
            // first so the command starts from a known page.
            _dispatcher.Invoke(() =>
            {
                _navigationService.NavigateToDashboard();
                // The raw parameter string is passed to the command unchanged and is not parsed
                // here.
                _command.Execute(parameter);
            });
            // Awaiting a completed task only satisfies the async signature; the method finishes
            // once the dispatcher call has returned.
            await Task.CompletedTask;
        }
    }

    /// <summary>
    /// Opens the details of an application rule for the path given in the app_path option. It is
    /// reachable both as an app command and as the ShowFirewallRuleDetails command-line action.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ShowFirewallAppRuleDetailsCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IAppCommandParameterParser _parameterParser;

        public ShowFirewallAppRuleDetailsCommand(
            INavigationService navigationService,
            IAppCommandParameterParser parameterParser)
        {
            _navigationService = navigationService;
            _parameterParser = parameterParser;
        }

        public string Name => nameof(ShowFirewallAppRuleDetailsCommand);

        /// <summary>
        /// The command-line framework matches this class to an action through this id, so each id
        /// should map to only one exported action.
        /// </summary>
        public CommandLineActionId ActionId => CommandLineActionId.ShowFirewallRuleDetails;

        public Task ExecuteAsync(string parameter)
        {
            // Parse turns the raw string into a set of named options; only the app_path key is
            // read and any other option is ignored.
            var keyValues = _parameterParser.Parse(parameter);

            // Without an app_path option the action does nothing and does not report an error.
            if (!keyValues.Options.TryGetValue("app_path", out var appPath))
            {
                return Task.CompletedTask;
            }

            // NavigateTo returns the FirewallProxyViewModel instance it navigated to, and the path
            // is handed to ShowRuleDetails exactly as parsed, without any check that it exists.
            _navigationService
                .NavigateTo<FirewallProxyViewModel>()
                .ShowRuleDetails(appPath);

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Opens the firewall rules list and takes no options, so it has no parameter parser.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ShowFirewallAppRulesCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;

        public ShowFirewallAppRulesCommand(
            INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public string Name => nameof(ShowFirewallAppRulesCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowFirewallRules;

        public async Task ExecuteAsync(string parameter)
        {
            // No parameters are read; the argument string is ignored.
            _navigationService
                .NavigateTo<FirewallProxyViewModel>()
                .ShowRulesListPage();

            await Task.CompletedTask;
        }
    }

    /// <summary>
    /// Opens the rules list with an add-rule dialog for the application path given in the app_path
    /// option.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ShowFirewallAddRuleDialogCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IAppCommandParameterParser _parameterParser;

        public ShowFirewallAddRuleDialogCommand(
            INavigationService navigationService,
            IAppCommandParameterParser parameterParser)
        {
            _navigationService = navigationService;
            _parameterParser = parameterParser;
        }

        public string Name => nameof(ShowFirewallAddRuleDialogCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowFirewallAddRuleDialog;

        public Task ExecuteAsync(string parameter)
        {
            var keyValues = _parameterParser.Parse(parameter);

            // As with the details command, a missing app_path makes the action return silently
            // without navigating.
            if (!keyValues.Options.TryGetValue("app_path", out var appPath))
            {
                return Task.CompletedTask;
            }

            // The rules list is shown before the add dialog so the dialog opens over the list
            // page.
            var proxy = _navigationService
                .NavigateTo<FirewallProxyViewModel>();

            proxy.ShowRulesListPage();
            // The path is forwarded unchanged; the dialog receives whatever string the parser
            // produced.
            proxy.ShowAddRuleDialog(appPath);

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Shows the details of one IP rule picked by the id option, after refreshing the model's IP
    /// rules.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ShowFirewallIpRuleDetailsCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IAppCommandParameterParser _parameterParser;
        private readonly IFirewallModel _firewallModel;
        /// <summary>
        /// Each class creates its own logger typed to itself, so log entries name the command that
        /// wrote them.
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShowFirewallIpRuleDetailsCommand>();

        public ShowFirewallIpRuleDetailsCommand(
            INavigationService navigationService,
            IAppCommandParameterParser parameterParser,
            IFirewallModel firewallModel)
        {
            _navigationService = navigationService;
            _parameterParser = parameterParser;
            _firewallModel = firewallModel;
        }

        public string Name => nameof(ShowFirewallIpRuleDetailsCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowFirewallIpRuleDetails;

        public Task ExecuteAsync(string parameter)
        {
            // Only the id option is read; for example, a parsed id of "42" travels unchanged to
            // ShowIpRuleDetails.
            var keyValues = _parameterParser.Parse(parameter);

            // Missing id ends the action silently.
            if (!keyValues.Options.TryGetValue("id", out var ruleId))
            {
                return Task.CompletedTask;
            }

            // Refreshes IP rules before navigating so the details page can find the requested
            // rule.
            _firewallModel.RefreshIpRules();

            // Logged at debug level after the refresh call returns and before navigation, so the
            // entry appears even if the later navigation fails.
            _logger.Debug("Showing IP Rule Details for ruleId: {RuleId}", ruleId);

            _navigationService
                .NavigateTo<FirewallProxyViewModel>()
                .ShowIpRuleDetails(ruleId);

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Opens the IP rules list with an add-IP-rule dialog, passing the id option to the dialog.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ShowFirewallAddIpRuleDialogCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IAppCommandParameterParser _parameterParser;
        private readonly IFirewallModel _firewallModel;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShowFirewallAddIpRuleDialogCommand>();

        public ShowFirewallAddIpRuleDialogCommand(
            INavigationService navigationService,
            IAppCommandParameterParser parameterParser,
            IFirewallModel firewallModel)
        {
            _navigationService = navigationService;
            _parameterParser = parameterParser;
            _firewallModel = firewallModel;
        }

        public string Name => nameof(ShowFirewallAddIpRuleDialogCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowFirewallAddIpRuleDialog;

        public Task ExecuteAsync(string parameter)
        {
            var keyValues = _parameterParser.Parse(parameter);

            // The add dialog is keyed by an id option, which is passed through as given.
            if (!keyValues.Options.TryGetValue("id", out var ruleId))
            {
                return Task.CompletedTask;
            }

            // Rules are refreshed before the list page and dialog are shown, matching the details
            // command.
            _firewallModel.RefreshIpRules();

            _logger.Debug("Showing Add IP Rule Dialog for ruleId: {RuleId}", ruleId);

            // The returned proxy is kept in a local so that both the list page and the dialog are
            // shown on the same view model instance.
            var proxy = _navigationService
                .NavigateTo<FirewallProxyViewModel>();

            // Like the app-rule variant, the list page is opened first, then the dialog on top of
            // it.
            proxy.ShowIpRulesListPage();
            // The id string goes to the dialog unparsed; no lookup of a matching rule happens in
            // this method.
            proxy.ShowAddIpRuleDialog(ruleId);

            return Task.CompletedTask;
        }
    }
}
