using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Views
{
    [ExportEx]
    public partial class IdentityAssistantProxy
    {
        public IdentityAssistantProxy(IdentityAssistantProxyViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
