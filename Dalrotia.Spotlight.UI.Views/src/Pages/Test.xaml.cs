/*
 * Binds the injected TestViewModel before InitializeComponent so XAML bindings resolve against it;
 * it carries no page attribute.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    public partial class Test : UserControl
    {
        public Test(TestViewModel dataContext)
        {
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
