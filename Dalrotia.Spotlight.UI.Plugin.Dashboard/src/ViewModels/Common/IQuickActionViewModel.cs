/*
 * Bindable form of a quick action: labels, icon, command, external flag and error state, with
 * property-change notification so a view can follow updates.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common
{
    public interface IQuickActionViewModel : INotifyPropertyChanged
    {
        ILabelViewModel TitleLabel { get; }

        ILabelViewModel DescriptionLabel { get; }

        ILabelViewModel CommandLabel { get; }

        object Icon { get; }
        
        bool IsExternal { get; }

        ICommand Command { get; }

        bool HasError { get; }
    }
}
