using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Commands
{
    /// <summary>
    /// Opens the inbox window, as the service asks when the user opens the inbox; the container makes
    /// the window on the UI thread, as the main window makes its modal windows.
    /// </summary>
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ShowInboxCommand : ICommandLineAction
    {
        private readonly IContainer _container;
        private readonly IUiThreadDispatcher _dispatcher;

        public ShowInboxCommand(IContainer container, IUiThreadDispatcher dispatcher)
        {
            _container = container;
            _dispatcher = dispatcher;
        }

        public CommandLineActionId ActionId => CommandLineActionId.ShowInbox;

        /// <summary>
        /// The parameter is ignored.
        /// </summary>
        public Task ExecuteAsync(string parameter)
        {
            _dispatcher.Invoke(() => _container.Resolve<InboxWindow>().Show());
            return Task.CompletedTask;
        }
    }
}
