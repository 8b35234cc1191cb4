/*
 * Offers the mark-as-unread action for an inbox message. Its Description is the translated
 * InboxContextMenuMarkAsUnread text. The base command tags its telemetry with mark_as_unread, and
 * running the action calls MarkAsUnread on the action model.
 */
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions
{
    [ExportEx(typeof(IMarkMessageAsUnreadViewModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class MarkMessageAsUnreadViewModel : MessageActionViewModel, IMarkMessageAsUnreadViewModel
    {
        private readonly IMarkMessageAsUnreadActionModel _model;
        private readonly ITranslationManager _translation;

        public MarkMessageAsUnreadViewModel(
            IMarkMessageAsUnreadActionModel model,
            ITelemetry telemetry,
            ITranslationManager translation)
            : base(telemetry, translation)
        {
            _model = model;
            // The base class does not keep the translation manager, so it is held here for
            // Description.
            _translation = translation;
        }

        public override string Description => _translation.Translate("InboxContextMenuMarkAsUnread");
        protected override string ActionName => "mark_as_unread";

        protected override void ExecuteAction() => _model.MarkAsUnread();
    }
}
