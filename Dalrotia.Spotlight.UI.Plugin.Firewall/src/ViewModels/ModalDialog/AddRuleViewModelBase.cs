using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// An add-rule dialog: the user picks the action; Add closes with Ok, Cancel with Cancel.
    /// </summary>
    internal abstract class AddRuleViewModelBase : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;
        private string _ruleId;
        private RuleAction? _ruleAction;

        protected AddRuleViewModelBase(IImagePathProvider imagePathProvider, string messageLocId, string contentLocId,
            string addCaptionLocId, string cancelCaptionLocId)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = messageLocId;
            ContentLocId = contentLocId;
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Add",
                    Command = AddCommand,
                    CaptionLocId = addCaptionLocId,
                    Style = ButtonStyle.Primary
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = CancelCommand,
                    CaptionLocId = cancelCaptionLocId,
                    Style = ButtonStyle.Secondary
                }
            });
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        public string RuleId
        {
            get => _ruleId;
            protected set => SetProperty(ref _ruleId, value);
        }

        public RuleAction? RuleAction
        {
            get => _ruleAction;
            set => SetProperty(ref _ruleAction, value);
        }

        public ICommand AddCommand => GetCommand(nameof(AddCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Ok)));

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Cancel)));
    }
}
