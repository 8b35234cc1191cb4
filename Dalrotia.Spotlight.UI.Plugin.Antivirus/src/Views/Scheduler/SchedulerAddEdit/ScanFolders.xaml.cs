/*
 * Code-behind for a scan-folders view that only builds the controls declared in its XAML; it sets
 * no data context of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scheduler.SchedulerAddEdit
{
    /// <summary>
    /// Interaction logic for ScanFolders.xaml
    /// </summary>
    public partial class ScanFolders : UserControl
    {
        /// <summary>
        /// ScanFolders constructor
        /// </summary>
        public ScanFolders()
        {
            // Loads the companion XAML and connects its named elements to this class.
            InitializeComponent();
        }
    }
}
