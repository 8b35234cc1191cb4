namespace Dalrotia.Spotlight.UI.Views.Splash
{
    /// <summary>
    ///   Interaction logic for SplashScreenView.xaml.
    /// </summary>
    public partial class SplashScreenView
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="SplashScreenView" /> class.
        /// </summary>
        public SplashScreenView()
        {
            // InitializeComponent builds the XAML-defined content; members declared in markup are
            // null until it has run.
            InitializeComponent();
        }
    }
}
