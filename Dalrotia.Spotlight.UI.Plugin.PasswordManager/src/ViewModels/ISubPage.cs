/*
 * A page that raises change notifications and tracks whether it is selected.
 */
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    public interface ISubPage : INotifyPropertyChanged
    {
        bool IsSelected { get; set; }
    }
}
