namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallError.xaml
    /// </summary>
    public partial class InstallError
    {
        public InstallError()
        {
            InitializeComponent();
        }
    }
}
