using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    /// <summary>
    /// A domain of the trusted or blocked list. The list view changes Status to ask for a move
    /// (or Delete for a removal); when the change cannot be made, RestoreStatus puts back the
    /// list the domain is in.
    /// </summary>
    public class DomainItem : BindableBase
    {
        private readonly DomainStatus _listStatus;
        private DomainStatus _status;

        public DomainItem(string url, DomainStatus status)
        {
            URL = url;
            _listStatus = status;
            _status = status;
        }

        public string URL { get; }

        public DomainStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public void RestoreStatus()
        {
            Status = _listStatus;
        }
    }
}
