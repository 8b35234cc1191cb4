using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Services;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions
{
    /// <summary>
    /// Deletes one message: its state is saved as deleted and it leaves the inbox list at once.
    /// </summary>
    [ExportEx(typeof(IDeleteMessageActionModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class DeleteMessageActionModel : IDeleteMessageActionModel
    {
        private readonly IMessageModel _message;
        private readonly IMessageRepository _repository;
        private readonly IMessageStateService _stateService;

        public DeleteMessageActionModel(IMessageModel message, IMessageRepository repository, IMessageStateService stateService)
        {
            _message = message;
            _repository = repository;
            _stateService = stateService;
        }

        public void Delete()
        {
            _stateService.Update(_message.Id, MessageState.Deleted);
            _repository.Remove(_message);
        }
    }
}
