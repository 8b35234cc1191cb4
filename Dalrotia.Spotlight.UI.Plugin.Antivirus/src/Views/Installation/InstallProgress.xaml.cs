namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallProgress.xaml
    /// </summary>
    public partial class InstallProgress
    {
        public InstallProgress()
        {
            InitializeComponent();
        }
    }
}
