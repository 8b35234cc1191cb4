namespace Dalrotia.Spotlight.UI.Views.Scheduler
{
    /// <summary>
    ///   Interaction logic for ScanMonthDays.xaml.
    /// </summary>
    public partial class ScanMonthDays
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="ScanMonthDays" /> class.
        /// </summary>
        public ScanMonthDays()
        {
            // Only loads the markup; the DataContext comes from whatever hosts this control.
            InitializeComponent();
        }
    }
}
