/*
 * A bindable view model shown as a dialog, exposing its display options.
 */
using System.ComponentModel;

namespace Dalrotia.Spotlight.Core.Ui.Foundation
{
    public interface IDialogViewModel : IViewModel, INotifyPropertyChanged
    {
        DialogDisplayOptions DisplayOptions { get; }
    }
}
