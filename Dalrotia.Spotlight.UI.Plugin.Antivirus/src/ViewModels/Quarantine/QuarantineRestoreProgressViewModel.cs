using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
    /// <summary>
    /// The progress popup shown while quarantine items are restored or deleted; the list page
    /// sets the text of the running operation before showing it.
    /// </summary>
    [ExportEx]
    public class QuarantineRestoreProgressViewModel : ViewModel
    {
        private string _progressText;

        public string ProgressText
        {
            get => _progressText;
            set => SetProperty(ref _progressText, value);
        }
    }
}
