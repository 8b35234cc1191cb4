using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scheduler.SchedulerAddEdit
{
    /// <summary>
    /// Interaction logic for ScanAdvancedOptions.xaml
    /// </summary>
    public partial class ScanAdvancedOptions : UserControl
    {
        /// <summary>
        /// ScanAdvancedOptions constructor
        /// </summary>
        public ScanAdvancedOptions()
        {
            // Has no view model parameter, so its bindings resolve against the DataContext
            // inherited from the parent view.
            InitializeComponent();
        }
    }
}
