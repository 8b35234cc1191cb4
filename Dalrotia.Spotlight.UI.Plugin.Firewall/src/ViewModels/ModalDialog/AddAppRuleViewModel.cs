using Dalrotia.Spotlight.Core.Ui.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// The add-rule dialog for one app: the user picks the action; Add closes with Ok, Cancel with
    /// Cancel. One instance is shared by everything that opens the dialog.
    /// </summary>
    [ExportEx(typeof(IAddAppRuleViewModel))]
    internal sealed class AddAppRuleViewModel : AddRuleViewModelBase, IAddAppRuleViewModel
    {
        private string _appPath;
        private string _appName;

        public AddAppRuleViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "FirewallAddAppRuleDialogTitle", "FirewallAddAppRuleDialogDescription",
                "FirewallAddAppRuleDialogAddBtn", "FirewallAddAppRuleDialogCancelBtn")
        {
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
