using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Converters;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window
{
    /// <summary>
    /// A new window, with its own messages view model, each time the inbox is opened; closing it
    /// disposes that view model.
    /// </summary>
    [ExportEx]
    [TransientReuse]
    internal partial class InboxWindow
    {
        public InboxWindow(IMessagesViewModel viewModel, DateFormatter dateFormatter)
        {
            // The date converter takes the translations and the clock, so it comes from the container.
            Resources.Add(nameof(DateFormatter), dateFormatter);
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
