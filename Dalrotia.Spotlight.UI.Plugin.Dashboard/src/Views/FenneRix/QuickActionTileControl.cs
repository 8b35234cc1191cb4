/*
 * Control whose constructor only loads its XAML; no DataContext is set here, so it inherits its
 * parent's.
 */
using Dalrotia.Spotlight.Common.Utils.Extensions;
using Dalrotia.Spotlight.Common.Utils.MVVM;
using Dalrotia.Spotlight.UI.ViewModels.Extensions;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    public partial class QuickActionTileControl
    {
        public QuickActionTileControl()
        {
            InitializeComponent();
        }
    }
}
