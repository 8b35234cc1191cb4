namespace Dalrotia.Spotlight.UI.Views.Scheduler
{
    /// <summary>
    /// Interaction logic for ScanSchedulingMode.xaml
    /// </summary>
    public partial class ScanSchedulingMode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScanSchedulingMode"/> class.
        /// </summary>
        public ScanSchedulingMode()
        {
            // Loads the markup, including the ComboScanTimeType combo box, whose DataContext comes
            // from the hosting view.
            InitializeComponent();
        }
    }
}
