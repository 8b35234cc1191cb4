/*
 * Contract for an object with a settable Domain string that also raises INotifyPropertyChanged
 * notifications for binding.
 */
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public interface IWebProtectionPredefinedDomain : INotifyPropertyChanged
    {
        string Domain { get; set; }
    }
}
