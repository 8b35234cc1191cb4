namespace Dalrotia.Spotlight.UI.Views.Scheduler
{
    /// <summary>
    ///   Interaction logic for ScanWeekDays.xaml.
    /// </summary>
    public partial class ScanWeekDays
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="ScanWeekDays" /> class.
        /// </summary>
        public ScanWeekDays()
        {
            // Only loads the markup; the data context is inherited from the parent view.
            InitializeComponent();
        }
    }
}
