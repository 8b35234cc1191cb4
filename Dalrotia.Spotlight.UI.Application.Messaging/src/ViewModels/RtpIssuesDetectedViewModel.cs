/*
 * Backs a security-warning notification for one detected item. The item's path is split into a
 * file name and a directory. Its malware name feeds a DetectionItemLocalizer that supplies the
 * header, type and description. The banner factory may add a banner that grows the window at
 * construction. The details command reveals details and grows the window again, and the execute
 * command opens quarantine through the model and then requests close.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class RtpIssuesDetectedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel, IClosedAware
    {
        private const int AdditionalHeightForDetails = 78;
        private const int AdditionalHeightForBanner = 92;
        private readonly ITranslationManager _translationManager;
        private readonly DetectionItemLocalizer _itemLocalizer;
        private readonly DetectionItem _detectionItem;
        private bool _showDetails;

        public RtpIssuesDetectedViewModel(DetectionItem detectionItem,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslationManager translationManager,
            IBannerFactory bannerFactory)
            : base(windowPositioner, model, 310, 440)
        {
            _translationManager = translationManager;
            _detectionItem = detectionItem;
            // The localizer is built once from the item's Malware and is read on each access of
            // Subtitle, MalwareType and Description.
            _itemLocalizer = new DetectionItemLocalizer(_detectionItem.Malware, _translationManager);

            ExecuteCommand = new AsyncCommand(OpenQuarantine);
            CloseCommand = new DelegateCommand(RequestClose);
            MoreDetailsCommand = new DelegateCommand(ShowMoreDetails);
            // The window grows only inside the callback, that is, only when a banner is produced.
            // Without one, Banner is left at the match's default, which IsBannerVisible treats as
            // absent when null.
            Banner = bannerFactory.Create(BannerContent.BlockEvenMoreThreats, this).MatchOrDefault(banner =>
            {
                SetWindowPositionAndSize(new Size { Height = Height + AdditionalHeightForBanner, Width = Width });
                return banner;
            });
        }

        public string Title => $"{ProductDefinitions.CompanyName} - {_translationManager.Translate("NotificationTitleSecurityWarning")}";

        public string Subtitle => _itemLocalizer.NotificationHeader;

        /// <summary>
        /// For a Name of C:\Scans\a.exe, ItemName is a.exe and Location is C:\Scans; a Name with no
        /// directory part gives an empty Location.
        /// </summary>
        public string ItemName => Path.GetFileName(_detectionItem.Name);

        public string MalwareName => _detectionItem.Malware;

        public string MalwareType => _itemLocalizer.MalwareType;

        public string Location => Path.GetDirectoryName(_detectionItem.Name);

        /// <summary>
        /// Holds the Location directory after PathUtils.GetMiddleTrimmedPath, while Location keeps
        /// it unchanged.
        /// </summary>
        public string TrimmedLocation => PathUtils.GetMiddleTrimmedPath(Path.GetDirectoryName(_detectionItem.Name));

        public string Description => _itemLocalizer.MalwareInfo;

        public bool ShowDetails
        {
            get
            {
                return _showDetails;
            }
            set
            {
                SetProperty(ref _showDetails, value);
            }
        }

        public ICommand MoreDetailsCommand { get; }

        public ICommand ExecuteCommand { get; }

        /// <summary>
        /// A new icon object is created on every read.
        /// </summary>
        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);
        
        public ICommand CloseCommand { get; }

        public Dalrotia.Spotlight.UI.Application.Messaging.Interfaces.IBannerViewModel Banner { get; }

        public bool IsBannerVisible => Banner != null;

        public NotificationType NotificationType => NotificationType.Virus;

        private void ShowMoreDetails()
        {
            // ShowDetails is set first; then the window keeps its Width and gains
            // AdditionalHeightForDetails on top of the current Height.
            ShowDetails = true;
            SetWindowPositionAndSize(new Size
            {
                Height = Height + AdditionalHeightForDetails,
                Width = Width
            });
        }

        private async Task OpenQuarantine()
        {
            // RequestClose runs only after the model call completes, and a thrown exception skips
            // it.
            await Model.OpenQuarantineAsync(Message);
            RequestClose();
        }
    }
}
