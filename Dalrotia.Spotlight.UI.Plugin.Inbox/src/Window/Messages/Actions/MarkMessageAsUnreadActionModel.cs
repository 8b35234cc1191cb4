using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions
{
    /// <summary>
    /// Marks one message as unread; the message shows it once its saved state comes back.
    /// </summary>
    [ExportEx(typeof(IMarkMessageAsUnreadActionModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class MarkMessageAsUnreadActionModel : IMarkMessageAsUnreadActionModel
    {
        private readonly IMessageModel _message;
        private readonly IMessageStateService _stateService;

        public MarkMessageAsUnreadActionModel(IMessageModel message, IMessageStateService stateService)
        {
            _message = message;
            _stateService = stateService;
        }

        public void MarkAsUnread() => _stateService.Update(_message.Id, MessageState.Unread);
    }
}
