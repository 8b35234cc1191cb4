/*
 * Presents one behavior-based detection as bindable text. The file name and folder come from the
 * item's file path, the malware type and tooltip come from a localizer built over the malware
 * name, and the labels come from translation keys. Allow and close only raise events for the
 * owner, while expanding details sets ShowDetails before announcing it.
 */
using System;
using System.IO;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.BehaviorBasedDetection
{
    public class InitialWarning : BindableBase, IInternalContent
    {
        private readonly ITranslationManager _translation;
        private readonly DetectionItemLocalizer _itemLocalizer;
        private readonly BehaviorBasedDetectionItem _item;
        private bool _showDetails;
        public event Action WasAllowed;
        public event Action WasClosed;
        public event Action DetailsExpanded;

        public InitialWarning(BehaviorBasedDetectionItem item, ITranslationManager translation)
        {
            _item = item;
            _translation = translation;
            // Built once per item; MalwareType and Tooltip read from it on every access.
            _itemLocalizer = new DetectionItemLocalizer(_item.Malware, _translation);
            AllowCommand = new DelegateCommand(() => WasAllowed?.Invoke());
            CloseCommand = new DelegateCommand(() => WasClosed?.Invoke());
            ExpandDetailsCommand = new DelegateCommand(() =>
            {
                // Set before DetailsExpanded fires, so handlers already see the details shown;
                // SetProperty notifies the view only when the value changes.
                ShowDetails = true;
                DetailsExpanded?.Invoke();
            });
        }

        public string Title => ProductDefinitions.CompanyName + " - " + _translation.Translate("NotificationTitleSecurityWarning");
        public string Subtitle => _translation.Translate("NotificationSensorDetectionBlockedSubtitle");
        public string ItemName => GetFileName(_item.File);
        public string MalwareName => _item.Malware; //malware names are not localizable
        public string MalwareType => _itemLocalizer.MalwareType;
        public string Parent => _item.Parent;
        public string Trigger => _item.Trigger;
        public string Location => GetLocation(_item.File);
        public string Tooltip => _itemLocalizer.MalwareInfo;
        public string Description => _translation.Translate("NotificationContentSensorDetectionDescription");
        

        public bool ShowDetails
        {
            get => _showDetails;
            set => SetProperty(ref _showDetails, value);
        }

        public ICommand AllowCommand { get; }
        
        public ICommand CloseCommand { get; }

        public ICommand ExpandDetailsCommand { get; }

        private string GetFileName(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return string.Empty;
            // Device paths are converted to DOS form first so the name is cut from an ordinary
            // path; null or blank input yields an empty string. For example, C:\Tools\scan.exe
            // gives scan.exe.
            return Path.GetFileName(PathUtils.IsDevicePath(path) ? PathUtils.DevicePathToDosPath(path) : path);
        }

        private string GetLocation(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return string.Empty;
            // Same conversion as GetFileName, then the parent folder is taken and shortened in the
            // middle for display; C:\Tools\scan.exe yields a location built from C:\Tools.
            return PathUtils.GetMiddleTrimmedPath(Path.GetDirectoryName(PathUtils.IsDevicePath(path) ? PathUtils.DevicePathToDosPath(path) : path));
        }
    }
}
