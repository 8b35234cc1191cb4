using Dalrotia.Spotlight.Core.Ui.Foundation;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScanTrialOfferWithIssuesDialog.xaml
    /// </summary>
    [ExportEx]
    [TransientReuse]
    public partial class SmartScanTrialOfferWithIssuesDialog: ContainerControl
    {
        /// <summary>
        /// Interaction logic for SmartScanTrialOfferWithIssuesDialog.xaml
        /// </summary>
        public SmartScanTrialOfferWithIssuesDialog()
        {
            // TransientReuse gives each resolve a new instance of this dialog.
            InitializeComponent();
        }
    }
}
