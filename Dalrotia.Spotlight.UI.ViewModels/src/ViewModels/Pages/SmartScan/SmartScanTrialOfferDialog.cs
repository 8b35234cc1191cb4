/*
 * Chooses the view model for the smart scan trial offer dialog by a product feature flag. When
 * SmartScanResolveTrialFlowPopupWithPaidFixes reports true, the injected with-issues factory
 * builds a view model for the given source. Otherwise the plain dialog factory is called and the
 * source is ignored.
 */
using System;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs;
using DryIoc;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [Export(typeof(ISmartScanTrialOfferDialog))]
    public class SmartScanTrialOfferDialog : ISmartScanTrialOfferDialog
    {
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;
        private readonly Func<SmartScanTrialOfferDialogViewModel> _dialogViewModel;
        private readonly Func<TrialOfferSource, SmartScanTrialOfferWithIssuesDialogViewModel> _dialogWithIssuesViewModel;

        public SmartScanTrialOfferDialog(IReadOnlyProductFeatureSet productFeatureSet, Func<SmartScanTrialOfferDialogViewModel> dialogViewModel, Func<TrialOfferSource, SmartScanTrialOfferWithIssuesDialogViewModel> dialogWithIssuesViewModel)
        {
            _productFeatureSet = productFeatureSet;
            _dialogViewModel = dialogViewModel;
            _dialogWithIssuesViewModel = dialogWithIssuesViewModel;
        }

        public IViewModel CreateViewModel(TrialOfferSource source)
        {
            // Any result other than true, including a missing flag, selects the plain dialog.
            if (_productFeatureSet.Contains("SmartScanResolveTrialFlowPopupWithPaidFixes") != true)
            {
                return _dialogViewModel();
            }
            else
            {
                return _dialogWithIssuesViewModel(source);
            }
        }
    }
}
