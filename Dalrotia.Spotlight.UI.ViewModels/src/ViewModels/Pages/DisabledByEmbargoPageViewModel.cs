/*
 * View model for the page shown when the product is disabled by an embargo. Its only command first
 * confirms the embargo through ITradeComplianceService and then closes the application's main
 * window. The close is skipped when there is no current application or main window.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Windows;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
    using DryIocAttributes;
    using Prism.Commands;
    using UI.Common.Navigation;

    [ExportEx]
    [Navigation]
    public class DisabledByEmbargoPageViewModel : UI.Common.ViewModels.ViewModel
    {
        public ICommand OkCommand { get; }

        public DisabledByEmbargoPageViewModel(ITradeComplianceService tradeCompliance)
        {
            this.OkCommand = new DelegateCommand(() =>
            {
                tradeCompliance.ConfirmEmbargo();
                Application.Current?.MainWindow?.Close();
            });
        }
    }
}
