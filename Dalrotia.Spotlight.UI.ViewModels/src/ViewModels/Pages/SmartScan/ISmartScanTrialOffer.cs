using System.Threading.Tasks;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    /// <summary>
    /// The trial offer made to free users from the smart scan pages.
    /// </summary>
    public interface ISmartScanTrialOffer
    {
        bool IsSupported(TrialOfferSource source);
        Task<TrialOfferResult> ShowTrialOfferAsync(TrialOfferSource source);
    }

    /// <summary>
    /// Builds the dialog that makes the trial offer.
    /// </summary>
    public interface ISmartScanTrialOfferDialog
    {
        IViewModel CreateViewModel(TrialOfferSource source);
    }
}
