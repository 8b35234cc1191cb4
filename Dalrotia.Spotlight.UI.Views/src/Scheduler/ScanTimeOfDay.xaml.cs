namespace Dalrotia.Spotlight.UI.Views.Scheduler
{
    /// <summary>
    ///   Interaction logic for ScanTimeOfDay.xaml.
    /// </summary>
    public partial class ScanTimeOfDay
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="ScanTimeOfDay" /> class.
        /// </summary>
        public ScanTimeOfDay()
        {
            // Only loads the markup; the data context is inherited from the parent view.
            InitializeComponent();
        }
    }
}
