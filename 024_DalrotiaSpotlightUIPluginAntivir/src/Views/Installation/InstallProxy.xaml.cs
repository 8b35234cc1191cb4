namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallProxy.xaml
    /// </summary>
    public partial class InstallProxy
    {

    }
}
