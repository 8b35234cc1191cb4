namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallIntro.xaml
    /// </summary>
    public partial class InstallIntro
    {
        public InstallIntro()
        {
            InitializeComponent();
        }
    }
}
