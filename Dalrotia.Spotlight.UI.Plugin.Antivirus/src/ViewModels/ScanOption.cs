/*
 * Backs one scan choice card, either the full or the quick antivirus scan, and keeps its texts and
 * highlight in step with the shared scan queue. The constructor picks the title key and icon by
 * profile. It then subscribes to three feeds. Queue changes and changes to whether a full scan is
 * required both run Refresh, which rereads the queue snapshot to recompute IsPrimary, the command
 * text and the description. Language changes only re-raise the three text properties, because
 * their getters translate the stored keys on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Shared;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels
{
    public class ScanOption : DisposableViewModel
    {
        private readonly IScanInformation _scanInformation;
        private readonly IScanQueue _scanQueue;
        private readonly UI.Resources.ITranslationManager _translation;
        private bool _isPrimary;
        private string _titleLocId;
        private string _descriptionLocId;
        private string _commandTextLocId;

        /// <summary>
        /// The option is built for a single profile; runScanCommand and editScanCommand are exposed
        /// as-is through Command and SchedulerCmd.
        /// </summary>
        public ScanOption(AvScanProfile profile, IScanInformation scanInformation, IScanQueue scanQueue, UI.Resources.ITranslationManager translation, IImagePathProvider imagePathProvider, DelegateCommand runScanCommand, DelegateCommand editScanCommand, object schedulerEntryViewModel, bool isScheduled)
        {
            _scanInformation = scanInformation;
            _scanQueue = scanQueue;
            _translation = translation;
            Profile = profile;
            SchedulerEntry = schedulerEntryViewModel;
            IsScheduled = isScheduled;
            Command = runScanCommand;
            SchedulerCmd = editScanCommand;

            // The three subscriptions are passed to AddAnchors, so this view model holds them
            // alongside its other disposables.
            AddAnchors(
                _translation.LanguageChangeFeed.Subscribe(RefreshTranslation),
                _scanInformation.IsFullScanRequiredFeed.Subscribe(Refresh),
                _scanQueue.Changed.Subscribe(Refresh));

            if (Profile == AvScanProfile.Full)
            {
                Title = "AvScanTitleFull";
                Icon = imagePathProvider.GetImagePath("imgFullScan");
            }
            else
            {
                Title = "AvScanTitleQuick";
                Icon = imagePathProvider.GetImagePath("imgQuickScan");
            }

            // Called once directly so IsPrimary, CommandText and Description have values before
            // any feed fires.
            Refresh(Unit.Default);
        }

        public AvScanProfile Profile { get; }

        public object SchedulerEntry { get; }

        /// <summary>
        /// The setter takes a localization key, not display text. The getter translates that key on
        /// each read, so a language change only needs a property-changed notification.
        /// </summary>
        public string Title
        {
            get => _translation.Translate(_titleLocId);
            set => SetProperty(ref _titleLocId, value);
        }

        public string Description
        {
            get => _translation.Translate(_descriptionLocId);
            set => SetProperty(ref _descriptionLocId, value);
        }

        public string CommandText
        {
            get => _translation.Translate(_commandTextLocId);
            set => SetProperty(ref _commandTextLocId, value);
        }

        /// <summary>
        /// Gives the enum member name of the profile, for example "Full" for AvScanProfile.Full.
        /// </summary>
        public string AutomationId => Profile.ToString();

        public ICommand Command { get; set; }

        public ICommand SchedulerCmd { get; }

        public object Icon { get; }

        public bool IsBadgeVisible { get; set; }

        public bool IsScheduled { get; }

        public bool IsPrimary
        {
            get => _isPrimary;
            set => SetProperty(ref _isPrimary, value);
        }

        /// <summary>
        /// The Unit argument only lets this method be used directly as a subscriber to both feeds.
        /// One snapshot is read and used for both computations, so they see the same queue state.
        /// </summary>
        private void Refresh(Unit x)
        {
            var allScanSessions = _scanQueue.ScanSessionsSnapshot;
            IsPrimary = GetIsPrimary(allScanSessions);

            var titleAndDescription = GetCommandTextAndDescription(allScanSessions);
            CommandText = titleAndDescription.commandText;
            Description = titleAndDescription.description;
        }

        /// <summary>
        /// Counts only command-line sessions whose Profiles list contains this option's profile. A
        /// running match takes precedence over a queued one. For example, a quick card with one
        /// queued and one running quick scan shows the scanning description. With no matching
        /// session the card falls back to the idle texts chosen by profile.
        /// </summary>
        private (string commandText, string description) GetCommandTextAndDescription(IReadOnlyCollection<IScanSessionState> allScanSessions)
        {
            var profileScanSessions = allScanSessions
                .Where(s => s.Args.ScanType == AvScanType.CommandLine
                            && s.Args.Profiles != null
                            && s.Args.Profiles.Contains(Profile));

            if (profileScanSessions.OfType<IRunningScan>().Any())
            {
                return ("AvScanIntroShow", "AvScanIntroScanning");
            }
            if (profileScanSessions.OfType<IQueuedScan>().Any())
            {
                return ("AvScanIntroShow", "AvScanIntroQueued");
            }
            return ("AVScan", Profile == AvScanProfile.Full ? "AvScanDescFull" : "AvScanDescQuick");
        }

        private bool GetIsPrimary(IReadOnlyCollection<IScanSessionState> allScanSessions)
        {
            // Any session in the queue, whatever its type or profile, means neither card is
            // primary.
            if (allScanSessions.Any())
            {
                return false;
            }
            var isFullScanRequired = _scanInformation.IsFullScanRequired();

            // With an empty queue exactly one card is primary. If a full scan is required, Full is
            // primary and Quick is not; otherwise it is the other way round.
            return (Profile == AvScanProfile.Full && isFullScanRequired) ||
                   (Profile == AvScanProfile.Quick && !isFullScanRequired);
        }

        private void RefreshTranslation(Unit x)
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Description));
            RaisePropertyChanged(nameof(CommandText));
        }
    }
}
