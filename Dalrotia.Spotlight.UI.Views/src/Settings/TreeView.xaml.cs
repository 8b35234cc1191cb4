namespace Dalrotia.Spotlight.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for TreeView.xaml
    /// </summary>
    public partial class TreeView
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="TreeView" /> class.
        /// </summary>
        public TreeView()
        {
            // Builds the markup; this view has no view model of its own assigned here.
            InitializeComponent();
        }
    }
}
