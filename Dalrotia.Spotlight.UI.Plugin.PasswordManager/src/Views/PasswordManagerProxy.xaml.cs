using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Views
{
    [ExportEx]
    public partial class PasswordManagerProxy
    {
        public PasswordManagerProxy(PasswordManagerProxyViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
