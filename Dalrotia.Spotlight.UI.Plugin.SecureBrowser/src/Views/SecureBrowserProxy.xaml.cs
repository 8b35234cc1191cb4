using Dalrotia.Spotlight.UI.Plugin.SecureBrowser.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.Views
{
    /// <summary>
    /// The view of SecureBrowserProxyViewModel; it shows the panel of the page's current step.
    /// </summary>
    [ExportEx]
    public partial class SecureBrowserProxy
    {
        public SecureBrowserProxy(SecureBrowserProxyViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
