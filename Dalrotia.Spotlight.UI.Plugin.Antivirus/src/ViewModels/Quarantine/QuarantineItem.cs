/*
 * Wraps a quarantine entry from the antivirus service for display in a list. The base class works
 * out the display name from the entry: a fixed text for clean files, a translated text for
 * suspicious files, or otherwise the raw infection name, which also turns on an info command that
 * opens a threat lookup page in the default browser. The derived class adds the converted source
 * path, the date, and a checkbox state, and raises Date again whenever the UI language changes.
 */
using System.ComponentModel;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
    public class QuarantineItem : QuarantineItemBase
    {
        public QuarantineItem(Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem item, IDefaultBrowserLauncher launcher, ILogger logger)
            : base(item, launcher, logger)
        {
            // Re-raises Date on each language change so bindings format it again; the handler
            // stays subscribed to the static TranslationManager for as long as that manager lives.
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                FirePropertyChanged("Date");
            };
        }

        /// <summary>
        /// The service stores device-style paths, which are converted to drive-letter form for
        /// display.
        /// </summary>
        public override string Text2 => PathUtils.DevicePathToDosPath(ServiceItem.SourceFilePath);

        public System.DateTime Date => ServiceItem.Date;


        public override bool HideCheckbox => false;

        private bool _isChecked = false;
        public bool IsChecked
        {
            get => _isChecked;
            // The change is raised on every assignment, even when the value is the same.
            set 
            {
                _isChecked = value;
                FirePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Maps the service entry to a display name and optional info link; Text2 and HideCheckbox are
    /// left to derived list types.
    /// </summary>
    public abstract class QuarantineItemBase : INotifyPropertyChanged
    {
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
        private readonly ILogger _logger;
        protected QuarantineItemBase(Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem item, IDefaultBrowserLauncher launcher, ILogger logger)
        {
            _defaultBrowserLauncher = launcher;
            _logger = logger;
            ServiceItem = item;
            // A clean flag takes priority over any infection name.
            if (item.Clean)
            {
                Name = TranslationManager.Instance.Translate("AvQuarantineCleanFile");
            }
            else
            {
                // An empty infection name leaves Name null and ShowInfo false; any name other than
                // the suspicious marker is shown as-is and enables the info command.
                switch (item.InfectionName)
                {
                    case "SUSPICIOUS_FILE":
                        Name = TranslationManager.Instance.Translate("AvQuarantineSuspiciousFile");
                        break;
                    case "":
                        break;
                    default:
                        Name = item.InfectionName;
                        ShowInfo = true;
                        break;
                }
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem ServiceItem { get; }

        public string Name { get; set; }

        /// <summary>
        /// Only the file name part of the source path is shown here; the full path is in Text2.
        /// </summary>
        public string Text1 => System.IO.Path.GetFileName(ServiceItem.SourceFilePath);

        public abstract string Text2 { get; }

        public bool ShowInfo { get; set; }

        /// <summary>
        /// A new command is created on every read of this property; the lookup address combines the
        /// current UI language's two-letter code with the raw infection name as the query.
        /// </summary>
        public ICommand InfoCommand => new InvokeOnceDelegateCommand((() =>
        {
            var url = "https://www.vendor.example/" + TranslationManager.Instance.CurrentLanguage.TwoLetterISOLanguageName + "/threats?q=" + ServiceItem.InfectionName;
            _logger.Information("Opening malware info page: {Url}", url);
            _defaultBrowserLauncher.Open(new System.Uri(url));
        }));

        public abstract bool HideCheckbox { get; }

        protected virtual void FirePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copies the handler first so a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
