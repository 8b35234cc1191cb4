using Dalrotia.Spotlight.Core.Ui.Foundation;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScanTrialOfferDialog.xaml
    /// </summary>
    [ExportEx]
    [TransientReuse]
    public partial class SmartScanTrialOfferDialog : ContainerControl
    {
        /// <summary>
        /// Interaction logic for SmartScanTrialOfferDialog.xaml
        /// </summary>
        public SmartScanTrialOfferDialog()
        {
            // TransientReuse gives each resolve a new instance of this dialog.
            InitializeComponent();
        }
    }
}
