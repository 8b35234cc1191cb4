namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallNoInternet.xaml
    /// </summary>
    public partial class InstallNoInternet
    {
        public InstallNoInternet()
        {
            InitializeComponent();
        }
    }
}
