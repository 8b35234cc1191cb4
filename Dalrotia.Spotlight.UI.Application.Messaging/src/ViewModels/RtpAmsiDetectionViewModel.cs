/*
 * Backs a security-warning notification about a malware detection that carries a data file and a
 * malware name. A DetectionItemLocalizer built once from the malware name supplies the malware
 * type and the description text. The details command reveals the details section and grows the
 * window; the only other command requests close.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class RtpAmsiDetectionViewModel : BuiltinContentViewModel, IBuiltinContentViewModel, IClosedAware
    {
        /// <summary>
        /// Height added to the current window Height when details are shown.
        /// </summary>
        private const int AdditionalHeightForDetails = 78;
        private readonly ITranslationManager _translationManager;
        private readonly string _dataFile;
        private readonly string _malwareName;
        private readonly DetectionItemLocalizer _itemLocalizer;
        private bool _showDetails;

        public RtpAmsiDetectionViewModel(string dataFile, string malwareName,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslationManager translationManager) :
            base(windowPositioner, model, 292, 480)
        {
            _malwareName = malwareName;
            _dataFile = dataFile;
            _translationManager = translationManager;
            // Built once from the constructor's malware name; MalwareType and Description read
            // from it on every get.
            _itemLocalizer = new DetectionItemLocalizer(malwareName, _translationManager);

            CloseCommand = new DelegateCommand(RequestClose);
            MoreDetailsCommand = new DelegateCommand(ShowMoreDetails);
        }

        public string Title => ProductDefinitions.CompanyName + " - " + _translationManager.Translate("NotificationTitleSecurityWarning");

        /// <summary>
        /// Unlike the other detection notifications, the subtitle is a fixed translated text and is
        /// not derived from the detection.
        /// </summary>
        public string Subtitle => _translationManager.Translate("NotificationAmsiSubtitle");

        public string DataFile => _dataFile;

        public string MalwareName => _malwareName;

        public string MalwareType => _itemLocalizer.MalwareType;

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

        public System.Windows.Input.ICommand MoreDetailsCommand { get; }

        public NotificationType NotificationType => NotificationType.Virus;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);
        
        public System.Windows.Input.ICommand CloseCommand { get; }
        
        /// <summary>
        /// ShowDetails is set before the resize, and the new size keeps the current Width while
        /// adding AdditionalHeightForDetails to the current Height.
        /// </summary>
        private void ShowMoreDetails()
        {
            ShowDetails = true;
            SetWindowPositionAndSize(new System.Windows.Size
            {
                Height = Height + AdditionalHeightForDetails,
                Width = Width
            });
        }
    }
}
