/*
 * Modal dialog that offers a trial while listing the issues still open. Its constructor builds the
 * issue list once, taking unfixed scan findings or unresolved fixing items depending on the offer
 * source. The trial and close commands each raise DialogClosed, with a positive or a negative
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;
using Prism.Commands;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    [ExportEx]
    [TransientReuse]
    public class SmartScanTrialOfferWithIssuesDialogViewModel : BindableBase, IModalDialog
    {
        private readonly ITranslator _translator;
        private readonly ISmartFixingResult _smartFixingResult;
        private readonly ISmartScanResult _smartScanResult;

        public SmartScanTrialOfferWithIssuesDialogViewModel(TrialOfferSource source, ITranslator translator, ISmartFixingResult smartFixingResult, ISmartScanResult smartScanResult)
        {
            _translator = translator;
            _smartFixingResult = smartFixingResult;
            _smartScanResult = smartScanResult;
            GetTrialCommand = new DelegateCommand(ReportGetTrial);
            CloseCommand = new DelegateCommand(ReportClose);
            // The list is computed once here, so later changes to the scan or fixing results do
            // not show in an open dialog.
            RemainingIssues = GetIssues(source);
        }

        public event System.EventHandler<ModalDialogResultEventArgs> DialogClosed;

        public ICommand GetTrialCommand { get; }
        public ICommand CloseCommand { get; }
        public IEnumerable<FindingViewModelBase> RemainingIssues { get; }

        /// <summary>
        /// Literal backslash-n sequences in the translated text become real line breaks.
        /// </summary>
        public string Title => _translator.Translate("SmartScanTrialOfferWithIssuesDialogTitle").Replace(@"\n", System.Environment.NewLine);

        /// <summary>
        /// With no subscriber, neither command has any effect.
        /// </summary>
        private void ReportGetTrial()
        {
            DialogClosed?.Invoke(this, new ModalDialogResultEventArgs(ModalDialogResult.Positive));
        }

        private void ReportClose()
        {
            DialogClosed?.Invoke(this, new ModalDialogResultEventArgs(ModalDialogResult.Negative));
        }

        private IEnumerable<FindingViewModelBase> GetIssues(TrialOfferSource source)
        {
            // For a ScanResult source, only findings that are not Ok are kept. Any other source
            // uses the fixing result's unresolved items. Both lists are sorted by issue category;
            // OrderBy is stable, so items within a category keep their original order.
            return (source == TrialOfferSource.ScanResult) ?
                _smartScanResult.AllFindings
                    .Where(i => !i.Ok)
                    .OrderBy(i => i.IssueCategory)
                    .ToArray() :
                 _smartFixingResult.UnresolvedItems
                    .OrderBy(item => item.IssueCategory)
                    .ToArray();
        }
    }
}
