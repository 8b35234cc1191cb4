namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallRestartRequired.xaml
    /// </summary>
    public partial class InstallRestartRequired
    {
        public InstallRestartRequired()
        {
            InitializeComponent();
        }
    }
}
