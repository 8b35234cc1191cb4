/*
 * Shows scan progress as a number and a translated text, and mirrors it on the Security tile. The
 * constructor subscribes to the reporter's stream of progress and state pairs. Showing the page
 * starts the reporter, and the first pair whose state is not Progress stops it again. Each pair
 * goes through SetProgress, which updates the page and then picks how the tile looks from the
 * state. A language change reformats the text from the stored value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    [ExportEx]
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Referenced by DryIoC")]
    public class SoftwareUpdaterScanProgressViewModel : SoftwareUpdaterViewModelBase
    {
        private readonly IProgressReporter _progressReporter;
        private readonly ITileProgress _tileProgress;

        private int _progressValue;
        private string _progressText;

        public SoftwareUpdaterScanProgressViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            ISecurityViewModel securityViewModel,
            IProgressReporter progressReporter,
            IProduct product,
            ITileProgress tileProgress
        )
            : base(telemetryService, translator, securityViewModel, product)
        {
            _progressReporter = progressReporter;
            _tileProgress = tileProgress;

            // The subscription is kept through RegisterDisposable rather than a field; Item1 is
            // the progress value and Item2 the scan state.
            RegisterDisposable(progressReporter.Progress.Subscribe(state => SetProgress(state.Item1, state.Item2)));
        }

        public int Progress
        {
            get => _progressValue;
            private set => SetProperty(ref _progressValue, value, nameof(Progress));
        }

        public string ProgressText
        {
            get => _progressText;
            private set => SetProperty(ref _progressText, value, nameof(ProgressText));
        }

        public override void OnShowView(object previousViewModel)
        {
            // The reporter is started each time the page is shown, before the base handling runs.
            _progressReporter.Start();

            base.OnShowView(previousViewModel);
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // Reapplies the current value so ProgressText is formatted again in the new language;
            // the tile is left as it is.
            SetProgress(Progress);
        }

        private void SetProgress(int progress, ScanState state)
        {
            // The page takes the latest value whatever the state, including a final one.
            SetProgress(progress);

            // Any state other than Progress stops the reporter. For example, (100, Ok) stops it
            // and resets the tile, while (40, Progress) keeps it running and shows the tile
            // running at 40.
            if (state != ScanState.Progress)
            {
                _progressReporter.Stop();
            }

            switch (state)
            {
                case ScanState.Progress:
                    _tileProgress.SetRunning(progress, "Security");
                    return;
                case ScanState.Ok:
                    _tileProgress.Reset("Security");
                    return;
                case ScanState.Issue:
                case ScanState.Error:
                    _tileProgress.SetError(progress, "Security");
                    return;
                // Unlisted states leave the tile unchanged, though the reporter has already been
                // stopped above.
                default:
                    return;
            }
        }

        private void SetProgress(int progress)
        {
            Progress = progress;
            // The translation key is formatted with the number itself, so the text always matches
            // Progress.
            ProgressText = Translation.TranslateFormat("SWUScanProgressText", progress);
        }
    }
}
