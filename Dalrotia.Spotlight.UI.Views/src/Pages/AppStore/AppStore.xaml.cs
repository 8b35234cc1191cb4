using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.AppStore;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.AppStore;

[ExportEx]
public partial class AppStore : ContainerControl
{
    public AppStore(AppStoreViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
