/*
 * Offers the delete action for an inbox message. Its Description is the translated
 * InboxContextMenuDelete text. The base command tags its telemetry with delete_message, and
 * running the action calls Delete on the action model.
 */
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions
{
    [ExportEx(typeof(IDeleteMessageViewModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class DeleteMessageViewModel : MessageActionViewModel, IDeleteMessageViewModel
    {
        private readonly IDeleteMessageActionModel _model;
        private readonly ITranslationManager _translationManager;

        public DeleteMessageViewModel(IDeleteMessageActionModel model, ITelemetry telemetry, ITranslationManager translationManager)
            : base(telemetry, translationManager)
        {
            _model = model;
            // The base class does not keep the translation manager, so it is held here for
            // Description.
            _translationManager = translationManager;
        }

        public override string Description => _translationManager.Translate("InboxContextMenuDelete");
        protected override string ActionName => "delete_message";

        protected override void ExecuteAction() => _model.Delete();
    }
}
