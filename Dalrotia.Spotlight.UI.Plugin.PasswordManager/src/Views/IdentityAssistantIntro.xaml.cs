using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Views
{
    [ExportEx]
    public partial class IdentityAssistantIntro
    {
        public IdentityAssistantIntro(IdentityAssistantIntroViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
