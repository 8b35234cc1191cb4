/*
 * Bindable view model for one tile that raises property change notifications. It carries the
 * tile's name, relative order, title, description and icon path, plus the command that opens it
 * and its kind flags.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    using System.ComponentModel;
    using System.Windows.Input;

    using Dalrotia.Spotlight.Core.Ui.Foundation;

    public interface ITileViewModel : IViewModel, INotifyPropertyChanged
    {
        string Name { get; }

        double RelativeOrder { get; }

        string Title { get; }

        string Description { get; }

        string IconPath { get; }

        ICommand OpenCommand { get; }

        TileKind Kind { get; }
    }
}
