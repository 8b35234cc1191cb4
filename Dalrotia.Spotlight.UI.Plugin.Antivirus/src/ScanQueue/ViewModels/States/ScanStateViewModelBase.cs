/*
 * Shared base for every scan queue item view model. It gets the display name, automation id,
 * finish time and finish tooltip from the session state. On a language change it raises the
 * translated properties again. Scans with predefined profiles take a translated profile name;
 * other scans use the name given in their arguments.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal abstract class ScanStateViewModelBase : DisposableViewModel
    {
        private readonly IScanSessionState _scanSessionState;
        private readonly ITranslator _translator;

        protected ScanStateViewModelBase(IScanSessionState scanSessionState, ITranslator translator)
        {
            _scanSessionState = scanSessionState;
            _translator = translator;
            // Read once at construction; later changes to the session state are not picked up.
            ScanFinished = scanSessionState.FinishedTimestamp;
            AddAnchor(translator.LanguageChangeFeed.Subscribe(u =>
            {
                RaisePropertyChanged(nameof(ScanFinished));
                RaisePropertyChanged(nameof(ScanFinishedToolTip));
                RaisePropertyChanged(nameof(Name));
            }));
        }

        public DateTime ScanFinished { get; }
        public string ScanFinishedToolTip => _translator.TranslateFormat("ActiveScansFinishedOn", _scanSessionState.FinishedTimestamp);
        public string Name => GetName();
        public string AutomationId => GetAutomationId();
        /// <summary>
        /// True when any profile is neither Full nor Quick; null Profiles counts as false.
        /// </summary>
        private bool IsPredefined => _scanSessionState.Args.Profiles?.Any(x => x != AvScanProfile.Full && x != AvScanProfile.Quick) ?? false;

        private string GetName()
        {
            if (IsPredefined)
            {
                // Uses the first profile in the list, which need not be the one that made
                // IsPredefined true.
                var profile = _scanSessionState.Args.Profiles.First();

                // The key is "SchedulerProfileName" followed by the profile's string form.
                return _translator.Translate("SchedulerProfileName" + profile);
            }

            return _scanSessionState.Args.Name;
        }

        private string GetAutomationId()
        {
            // The runtime class name, such as "QueuedScan", so the id changes as the scan moves
            // between states.
            var stateName = _scanSessionState.GetType().Name;

            if (IsPredefined)
            {
                var profile = _scanSessionState.Args.Profiles.First();

                return $"ActiveScansItem_{profile}_{stateName}";
            }

            // Spaces are removed: a scan named "My Scan" in the queued state gives
            // "ActiveScansItem_MyScan_QueuedScan".
            var name = _scanSessionState.Args.Name.Replace(" ", string.Empty);
            return $"ActiveScansItem_{name}_{stateName}";
        }
    }
}
