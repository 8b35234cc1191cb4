using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Views
{
    [ExportEx]
    public partial class PasswordManager
    {
        public PasswordManager(PasswordManagerViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
