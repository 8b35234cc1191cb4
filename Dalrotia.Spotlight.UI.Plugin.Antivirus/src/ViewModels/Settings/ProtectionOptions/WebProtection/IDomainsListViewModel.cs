/*
 * Domain-list view-model contract: a settable UserInput with a read-only IsInputValid flag, an
 * ObservableCollection of DomainItem, and Prism DelegateCommands for adding, deleting all and
 * modifying entries.
 */
using System.Collections.ObjectModel;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public interface IDomainsListViewModel
    {
        string UserInput { get; set; }

        bool IsInputValid { get; }

        ObservableCollection<DomainItem> Domains { get; }

        DelegateCommand AddTrustedDomainCommand { get; }

        DelegateCommand AddBlockedDomainCommand { get; }

        DelegateCommand DeleteAllCommand { get; }

        /// <summary>
        /// Generic DelegateCommand, so the DomainItem to modify arrives as the command parameter.
        /// </summary>
        DelegateCommand<DomainItem> ModifyDomainCommand { get; }
    }
}
