namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallDone.xaml
    /// </summary>
    public partial class InstallDone
    {
        public InstallDone()
        {
            InitializeComponent();
        }
    }
}
