namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Prism.Commands;

    /// <summary>
    ///     Firewall application allowed view.
    /// </summary>
    internal class AppAllowedViewModel : BuiltinContentViewModel
    {
        private readonly string _name;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AppAllowedViewModel" /> class.
        /// </summary>
        /// <param name="name">Application name.</param>
        /// <param name="windowPositioner">Window positioner.</param>
        /// <param name="model">Notification model.</param>
        public AppAllowedViewModel(string name, IWindowPositioner windowPositioner, INotificationModel model)
            : base(windowPositioner, model, 200, 440)
        {
            // The name goes into Desc unescaped, inside text that carries a LINK tag for the rules
            // link.
            _name = name;
            CloseCommand = new DelegateCommand(RequestClose);
            // Showing rules closes this pop-up once the model call completes.
            ShowRulesCommand = new AsyncCommand(GoToRules);
        }

        /// <summary>
        ///     Gets the title.
        /// </summary>
        public string Title => ProductDefinitions.CompanyName;

        /// <summary>
        ///     Gets the subtitle.
        /// </summary>
        public string Subtitle => "App allowed";

        /// <summary>
        ///     Gets the description.
        /// </summary>
        public string Desc => $"{_name} can now connect to the internet. This is saved as a firewall rule. <LINK>Manage rules</LINK>";

        /// <summary>
        ///     Gets the close command.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        ///     Gets the show rules command.
        /// </summary>
        public ICommand ShowRulesCommand { get; }

        /// <summary>
        /// Awaiting first keeps the pop-up open until the rules view has been requested.
        /// </summary>
        private async Task GoToRules()
        {
            await Model.ShowFirewallRulesAsync(Message);
            RequestClose();
        }
    }
}
