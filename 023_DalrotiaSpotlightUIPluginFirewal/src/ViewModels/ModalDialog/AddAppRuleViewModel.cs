using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// The add-rule dialog for one app: the user picks the action; Add closes with Ok, Cancel with
    /// Cancel. One instance is shared by everything that opens the dialog.
    /// </summary>
    [ExportEx(typeof(IAddAppRuleViewModel))]
    internal sealed class AddAppRuleViewModel : ModalDialogViewModelBase, IAddAppRuleViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;
        private string _ruleId;
        private string _appPath;
        private string _appName;
        private RuleAction? _ruleAction;

        public AddAppRuleViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "FirewallAddAppRuleDialogTitle";
            ContentLocId = "FirewallAddAppRuleDialogDescription";
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Add",
                    Command = AddCommand,
                    CaptionLocId = "FirewallAddAppRuleDialogAddBtn",
                    Style = ButtonStyle.Primary
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = CancelCommand,
                    CaptionLocId = "FirewallAddAppRuleDialogCancelBtn",
                    Style = ButtonStyle.Secondary
                }
            });
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        public string RuleId
        {
            get => _ruleId;
            private set => SetProperty(ref _ruleId, value);
        }

        public string AppPath
        {
            get => _appPath;
            private set => SetProperty(ref _appPath, value);
        }

        public string AppName
        {
            get => _appName;
            private set => SetProperty(ref _appName, value);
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

        /// <summary>
        /// Each opening starts with no action chosen.
        /// </summary>
        public void Bind(string id, string path, string description)
        {
            RuleId = id;
            AppPath = path;
            AppName = description;
            RuleAction = null;
        }
    }
}
