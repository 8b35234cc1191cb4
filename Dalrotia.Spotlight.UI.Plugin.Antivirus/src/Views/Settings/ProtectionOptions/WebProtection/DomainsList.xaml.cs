/*
 * Web-protection domain-list view, exported with transient reuse so each resolution yields a new
 * view. The injected view model becomes the DataContext before InitializeComponent, so bindings
 * resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.WebProtection
{
    /// <summary>
    /// Interaction logic for DomainsList.xaml
    /// </summary>
    [Export]
    [TransientReuse]
    public partial class DomainsList : UserControl
    {
        public DomainsList(DomainsListViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
