/*
 * Code-behind that only loads its XAML; with no data context set here, it inherits one from its
 * host.
 */
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.RtpSettings
{
    /// <summary>
    /// Interaction logic for ExtensionList.xaml
    /// </summary>
    public partial class ExtensionList : UserControl
    {
        public ExtensionList()
        {
            InitializeComponent();
        }
    }
}
