/*
 * Holds the confirmation screen's subtitle and description, translated once at construction with
 * the application's name formatted in. The add-rule command is supplied by the owning
 * notification, so this class only exposes it.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked
{
    internal class CloseNotificationConfirmation : BindableBase, IViewModel
    {
        public CloseNotificationConfirmation(
            BlockedApplication blockedApplication,
            ICommand showAddRuleDialogCommand,
            ITranslator translator)
        {
            Subtitle = translator.Translate("FirewallNotificationDismissNotificationTitle");
            // Computed once here, so the text is fixed for the lifetime of this instance.
            Description = translator.TranslateFormat("FirewallNotificationDismissNotificationDescription", blockedApplication.Name); 
            ShowAddRuleDialogCommand = showAddRuleDialogCommand;
        }
        
        public string Subtitle { get; }
        public string Description { get; }
        public ICommand ShowAddRuleDialogCommand { get; }
    }
}
