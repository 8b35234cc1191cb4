/*
 * Code-behind for the app selection list in the software updater settings; it only loads its XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views.Settings
{
    [Export]
    public partial class SoftwareUpdaterSelectAppsListView : UserControl
    {
        public SoftwareUpdaterSelectAppsListView()
        {
            InitializeComponent();
        }
    }
}
