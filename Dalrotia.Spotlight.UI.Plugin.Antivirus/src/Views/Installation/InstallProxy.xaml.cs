/*
 * Builds the proxy installation view, exported through a DryIoc attribute, with its view model
 * injected by the constructor and bound as its data context.
 */
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallProxy.xaml
    /// </summary>
    [ExportEx]
    public partial class InstallProxy
    {
        public InstallProxy(InstallProxyViewModel dataContext)
        {
            // Set before the XAML loads, so bindings resolve against the view model.
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
